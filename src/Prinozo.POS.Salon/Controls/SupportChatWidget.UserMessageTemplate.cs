/*
 * Builds the visual tree for one user chat message and returns it as an untyped object. A white,
 * word-wrapped label shows the message content inside a rounded, end-aligned coloured frame, which
 * sits in a padded grid.
 */
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace Prinozo.POS.Salon.Controls
{
    public partial class SupportChatWidget : ContentView
    {
        private sealed partial class UserMessageTemplate
        {
            internal object LoadDataTemplate()
            {
                var messageLabel = new Label
                {
                    TextColor = Colors.White,
                    FontSize = 13,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // The label's text follows Content on whatever ChatMessage becomes its binding
                // context.
                messageLabel.SetBinding(Label.TextProperty, static (ChatMessage message) => message.Content);

                // The 180 width cap makes long messages wrap inside the bubble, and End alignment
                // places the bubble on the trailing side.
                var bubble = new Frame
                {
                    BackgroundColor = new Color(0f, 0.47843137f, 1f, 1f),
                    CornerRadius = 12f,
                    Padding = new Thickness(8, 5),
                    MaximumWidthRequest = 180,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.End,
                    Content = messageLabel
                };

                // A 25 start margin against a 5 end margin keeps user bubbles inset from the
                // leading edge.
                var local = new Grid
                {
                    Margin = new Thickness(25, 2, 5, 2),
                    Children =
                    {
                        bubble
                    }
                };
                // Each returned root gets its own NameScope.
                NameScope.SetNameScope(local, new NameScope());
                return local;
            }
        }
    }
}
