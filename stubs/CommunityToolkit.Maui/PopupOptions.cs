// Stand-in for the CommunityToolkit.Maui Popup members the salon uses (not served): its size, whether a
// tap outside closes it, and CloseAsync.
namespace CommunityToolkit.Maui.Views;

public partial class Popup
{
    public Size Size { get; set; }

    public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

    public Task CloseAsync(object? result = null)
    {
        Close(result);
        return Task.CompletedTask;
    }
}
