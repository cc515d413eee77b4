/*
 * Relative paths used by the service operations; every constant holds the same value,
 * "transaction", so each operation posts to one path and differs only in the request it sends.
 */
namespace Prinozo.Integration.SPin.Constants;

public static class SpinEndpoints
{
    public const string Transaction = "transaction";
    public const string TipAdjust = "transaction";
    public const string Void = "transaction";
    public const string Refund = "transaction";
    public const string Settlement = "transaction";
    public const string Print = "transaction";
    public const string Status = "transaction";

    public const string BatchSummary = "transaction";

    public const string SettleBatch = "transaction";

}
