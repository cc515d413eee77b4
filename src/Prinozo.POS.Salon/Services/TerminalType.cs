namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// Terminal type enum
    /// </summary>
    public enum TerminalType
    {
        /// <summary>
        /// Card terminal kinds the app can pair with; values are enum positions, so reordering
        /// changes stored numbers.
        /// </summary>
        Dejavoo,
        ValorPay,
        Poslink
    }
}
