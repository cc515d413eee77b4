/*
 * Declares building a shift report for a shift and user, which may return null, and printing it.
 */
using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Services;

public interface IShiftReportService
{
    Task<ShiftReportDto?> GenerateShiftReportAsync(ShiftDto shift, int userId);
    Task<bool> PrintShiftReportAsync(ShiftReportDto shiftReport);
}
