// Stand-in for CommunityToolkit.Maui's ToastDuration (not served): how long a toast shows.
namespace CommunityToolkit.Maui.Core;

public enum ToastDuration
{
    Short,
    Long
}
