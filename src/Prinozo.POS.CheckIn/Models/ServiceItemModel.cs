namespace Prinozo.POS.CheckIn.Models;

/// <summary>
/// A service a customer can pick at check-in.
/// </summary>
public class ServiceItemModel
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal Price { get; set; }
}
