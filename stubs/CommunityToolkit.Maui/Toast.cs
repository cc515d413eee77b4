// Stand-in for CommunityToolkit.Maui's Toast (not served): a short message that goes away by itself.
// Nothing is drawn; Show adds it to Shown, which a host prints.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts;

public class Toast
{
    /// <summary>Toasts shown so far, oldest first.</summary>
    public static List<string> Shown { get; } = new();

    public string Text { get; private init; } = string.Empty;

    public ToastDuration Duration { get; private init; }

    public static Toast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
        new() { Text = message, Duration = duration };

    public Task Show(CancellationToken token = default)
    {
        lock (Shown)
            Shown.Add(Text);
        return Task.CompletedTask;
    }
}
