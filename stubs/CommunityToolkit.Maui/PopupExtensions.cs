// Stand-in for CommunityToolkit.Maui's PopupExtensions (not served): shows a popup over a page and
// waits for its result.
namespace CommunityToolkit.Maui.Views;

public static class PopupExtensions
{
    /// <summary>The popups shown and not yet closed, newest last (what a host puts on screen).</summary>
    public static List<Popup> OpenPopups { get; } = new();

    public static Task<object?> ShowPopupAsync<TPopup>(this Page page, TPopup popup) where TPopup : Popup
    {
        popup.Parent = page;
        OpenPopups.Add(popup);
        return popup.Result;
    }
}
