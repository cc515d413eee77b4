/*
 * Declares no members, so an instance carries no data.
 */
namespace Prinozo.POS.Salon.Models;

public class SmartAlert
{

}
