namespace Prinozo.DataModels.Dto;

public class ProductDto
{
    public bool Active { get; set; }
    public bool Deleted { get; set; }
    public string Details { get; set; }
    public TimeSpan Duration { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    // NESTED - `ProductDto.Details` → ToLower
    // NESTED - `ProductDto.Name` → ToLower
}
