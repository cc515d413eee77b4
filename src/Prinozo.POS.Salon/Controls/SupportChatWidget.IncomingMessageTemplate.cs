/*
 * Builds the view tree for one incoming chat message: a grid holding a rounded, shadowless frame,
 * which holds a stack with a wrapped label showing the message text. LoadDataTemplate creates all
 * four elements fresh on each call, sets their properties, nests them innermost first and returns
 * the outer grid as the root.
 */
namespace Prinozo.POS.Salon.Controls
{
public partial class SupportChatWidget : global::Microsoft.Maui.Controls.ContentView
{
    private sealed partial class IncomingMessageTemplate
    {
        internal object LoadDataTemplate()
        {
            global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label();
            global::Microsoft.Maui.Controls.StackLayout stackLayout = new global::Microsoft.Maui.Controls.StackLayout();
            global::Microsoft.Maui.Controls.Frame frame = new global::Microsoft.Maui.Controls.Frame();
            global::Microsoft.Maui.Controls.Grid grid = new global::Microsoft.Maui.Controls.Grid();

            // Thickness order is left, top, right, bottom, so the wider 25 on the right keeps the
            // bubble off the right edge while it sits near the left.
            grid.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, (object)new global::Microsoft.Maui.Thickness(5d, 2d, 25d, 2d));
            frame.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, (object)new global::Microsoft.Maui.Graphics.Color(0.8980392f, 0.8980392f, 0.91764706f, 1f));
            frame.SetValue(global::Microsoft.Maui.Controls.Frame.CornerRadiusProperty, (object)12f);
            // A two-value Thickness applies 8 to left and right and 5 to top and bottom.
            frame.SetValue(global::Microsoft.Maui.Controls.Frame.PaddingProperty, (object)new global::Microsoft.Maui.Thickness(8d, 5d));
            // With Start alignment and word wrap, a short message shrinks to its text while a long
            // one wraps within 330 units.
            frame.SetValue(global::Microsoft.Maui.Controls.VisualElement.MaximumWidthRequestProperty, (object)330d);
            frame.SetValue(global::Microsoft.Maui.Controls.Frame.HasShadowProperty, false);
            frame.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, (object)global::Microsoft.Maui.Controls.LayoutOptions.Start);
            // The path is the plain string "Content", resolved against the binding context the
            // grid inherits from the item it is created for.
            label.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding(nameof(global::Prinozo.POS.Salon.ViewModels.ChatMessage.Content)));
            label.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, (object)new global::Microsoft.Maui.Graphics.Color(0f, 0f, 0f, 1f));
            label.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 13d);
            label.SetValue(global::Microsoft.Maui.Controls.Label.LineBreakModeProperty, (object)global::Microsoft.Maui.LineBreakMode.WordWrap);
            stackLayout.Children.Add((global::Microsoft.Maui.IView)label);
            frame.SetValue(global::Microsoft.Maui.Controls.ContentView.ContentProperty, (object)stackLayout);
            grid.Children.Add((global::Microsoft.Maui.IView)frame);
            return grid;
        }
    }
}
}
