/*
 * Gives the current local time and a local conversion of a given time.
 */
namespace Prinozo.POS.CheckIn.Services;

public interface ITimeService
{
    DateTime GetLocalNow();
    DateTime ToLocalTimeSafe(DateTime time);
}
