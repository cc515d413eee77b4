namespace Prinozo.POS.Salon.Models;

/// <summary>A start time on the wizard's time step and whether it is free.</summary>
public partial class TimeSlotItem : ObservableObject
{
    [ObservableProperty] private bool isSelected;

    public TimeSpan StartTime { get; init; }
    public TimeSpan EndTime { get; init; }
    public bool IsAvailable { get; init; }
    public string DisplayTime => DateTime.Today.Add(StartTime).ToString("h:mm tt");
}
