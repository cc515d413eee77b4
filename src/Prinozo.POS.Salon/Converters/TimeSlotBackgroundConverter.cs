namespace Prinozo.POS.Salon.Converters;

/// <summary>The second name the time-slot page uses for <see cref="SelectedStaffBackgroundConverter"/>.</summary>
public class TimeSlotBackgroundConverter : SelectedStaffBackgroundConverter
{
}
