/*
 * Fluent helpers that change a view in place and return the same instance under its own static
 * type, so construction code can keep chaining calls. Layouts append children in argument order,
 * and borders replace their single content.
 */
namespace Prinozo.POS.Salon.Pages;

/// <summary>Helpers the code-built pages chain: a layout's children, a border's content and a margin.</summary>
public static class LayoutExtensions
{
    public static TLayout Children<TLayout>(this TLayout layout, params View[] children) where TLayout : Layout
    {
        foreach (var child in children)
            layout.Children.Add(child);
        return layout;
    }

    public static TBorder Children<TBorder>(this TBorder border, View content) where TBorder : Border
    {
        border.Content = content;
        return border;
    }

    public static TView Margin<TView>(this TView view, double left, double top, double right, double bottom) where TView : View
    {
        view.Margin = new Thickness(left, top, right, bottom);
        return view;
    }
}
