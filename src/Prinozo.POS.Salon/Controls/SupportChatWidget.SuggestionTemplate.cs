/*
 * Builds in code the item template for proactive suggestion cards in the support chat widget: a
 * tappable, theme-colored card with an icon, a bound title and a dismiss button. Tapping a card
 * sends its Message, and the dismiss button passes the whole item, both through commands on the
 * nearest ancestor whose binding context is a SupportChatViewModel.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Controls;

public partial class SupportChatWidget : ContentView
{
    private static DataTemplate CreateProactiveSuggestionTemplate()
    {
        // The factory runs for each item that is displayed, so every card gets its own controls
        // and bindings.
        return new DataTemplate(() =>
        {
            var card = new Frame
            {
                CornerRadius = 8f,
                Padding = new Thickness(10, 6),
                Margin = new Thickness(2)
            };
            // A dynamic resource keeps the color linked to the "SurfaceVariant" key, so it follows
            // later changes to that resource.
            card.SetDynamicResource(VisualElement.BackgroundColorProperty, "SurfaceVariant");

            var tap = new TapGestureRecognizer();
            // The card's binding context is the suggestion item itself, so the command has to be
            // found on the view model through a relative source.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                "SendCommonQuestionCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SupportChatViewModel))));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Message"));
            card.GestureRecognizers.Add(tap);

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var icon = new Label
            {
                Text = "💡",
                FontSize = 14
            };
            row.Children.Add(icon);

            var title = new Label
            {
                FontSize = 11,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            title.SetBinding(Label.TextProperty, new Binding("Title"));
            title.SetDynamicResource(Label.TextColorProperty, "OnSurface");
            row.Children.Add(title);

            var dismiss = new Button
            {
                Text = "✕",
                BackgroundColor = Colors.Transparent,
                FontSize = 10,
                WidthRequest = 20,
                Padding = new Thickness(0)
            };
            dismiss.SetBinding(Button.CommandProperty, new Binding(
                "DismissProactiveSuggestionCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SupportChatViewModel))));
            // "." passes the whole suggestion item, while the tap passes only its Message.
            dismiss.SetBinding(Button.CommandParameterProperty, new Binding("."));
            dismiss.SetDynamicResource(Button.TextColorProperty, "OnSurface");
            row.Children.Add(dismiss);

            card.Content = row;
            return card;
        });
    }
}
