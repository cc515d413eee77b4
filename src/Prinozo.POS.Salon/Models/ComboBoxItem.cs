namespace Prinozo.POS.Salon.Models;

/// <summary>
/// A picker or check-list entry: the value kept, the text shown, and whether it is ticked.
/// </summary>
public partial class ComboBoxItem : ObservableObject
{
    public object? ValueMember { get; set; }

    public string DisplayMember { get; set; } = string.Empty;

    [ObservableProperty] private bool chosen;

    public override string ToString() => DisplayMember;
}
