namespace Prinozo.POS.CheckIn.Models;

/// <summary>
/// A service category offered at check-in, with its services.
/// </summary>
public class ServiceCategoryModel
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public List<ServiceItemModel> Services { get; set; } = new();
}
