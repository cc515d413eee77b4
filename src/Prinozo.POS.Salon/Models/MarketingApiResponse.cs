/*
 * Generic success flag, message and data payload; T must have a parameterless constructor.
 */
namespace Prinozo.POS.Salon.Models;

public class MarketingApiResponse<T> where T : new()
{
    public T Data { get; set; }
    public string Message { get; set; }
    public bool Success { get; set; }
}
