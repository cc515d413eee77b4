/*
 * Declares no members, so an instance carries no data at all.
 */
namespace Prinozo.POS.Salon.Models;

public class CFDData
{

}
