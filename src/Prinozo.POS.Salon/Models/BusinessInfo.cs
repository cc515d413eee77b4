/*
 * The business's name, phone and postal address, split into street, city, state and zip fields.
 */
namespace Prinozo.POS.Salon.Models;

public class BusinessInfo
{
    public string Address { get; set; }
    public string BusinessName { get; set; }
    public string City { get; set; }
    public string Phone { get; set; }
    public string State { get; set; }
    public string ZipCode { get; set; }
}
