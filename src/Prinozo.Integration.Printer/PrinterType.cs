/*
 * Enumerates printer kinds accepted by print service initialization: Epson, Epson clone, Star,
 * other.
 */
namespace Prinozo.Integration.Printer
{
    public enum PrinterType
    {
        Epson,
        EpsonClone,
        Star,
        Other
    }
}
