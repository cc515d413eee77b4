// Stand-in for CommunityToolkit.Maui's Toast (not served): a short message that goes away by itself.
// Nothing is drawn: the console host has no toast area, so Show returns at once.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts;

public class Toast
{
    public static Toast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) => new();

    public Task Show(CancellationToken token = default) => Task.CompletedTask;
}
