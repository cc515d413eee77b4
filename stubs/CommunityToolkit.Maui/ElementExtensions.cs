// Stand-in for CommunityToolkit.Maui.Markup's element helpers (not served): padding, text colour and item template.
namespace CommunityToolkit.Maui.Markup;

public static class ElementExtensions
{
    public static TLayout Padding<TLayout>(this TLayout layout, double uniformSize) where TLayout : Layout
    {
        layout.Padding = new Thickness(uniformSize);
        return layout;
    }

    /// <summary>
    /// Limited to Label here; the toolkit's TextColor takes any bindable element with a text style.
    /// </summary>
    public static TLabel TextColor<TLabel>(this TLabel label, Color color) where TLabel : Label
    {
        label.TextColor = color;
        return label;
    }

    public static TItemsView ItemTemplate<TItemsView>(this TItemsView itemsView, DataTemplate template) where TItemsView : ItemsView
    {
        itemsView.ItemTemplate = template;
        return itemsView;
    }
}
