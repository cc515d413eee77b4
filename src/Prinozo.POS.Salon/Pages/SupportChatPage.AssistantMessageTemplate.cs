/*
 * Builds, in code, the view tree used to show one assistant chat message. A grid holds a rounded
 * grey bubble containing a header, the message text, a confidence row and a timestamp. Every
 * binding names a ChatMessage property and takes its values from the BindingContext that the host
 * assigns to the returned grid. Shared colours and converters are looked up in the application
 * resources each time the tree is built.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class SupportChatPage : ContentPage
{
  private sealed partial class AssistantMessageTemplate
  {
    internal object LoadDataTemplate()
    {
      // Returns null when no Application exists yet or when the key is absent, so a missing
      // resource falls through as null instead of throwing.
      static object FindResource(string key) =>
        Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;

      var secondaryText = Color.FromArgb("#8E8E93");

      // The 10-unit left margin and 50-unit right margin, together with the bubble's Start
      // alignment, keep the bubble toward the left side.
      var root = new Grid
      {
        Margin = new Thickness(10, 5, 50, 5)
      };

      var bubble = new Frame
      {
        BackgroundColor = Color.FromArgb("#E5E5EA"),
        CornerRadius = 18f,
        Padding = new Thickness(12, 8),
        HasShadow = false,
        HorizontalOptions = LayoutOptions.Start,
        MaximumWidthRequest = 675
      };

      var body = new StackLayout();

      var header = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        Margin = new Thickness(0, 0, 0, 4)
      };

      var iconLabel = new Label
      {
        Text = "🤖",
        FontSize = 18
      };
      header.Children.Add(iconLabel);

      var titleLabel = new Label
      {
        Text = "AI Assistant",
        FontSize = 13,
        FontAttributes = FontAttributes.Bold,
        VerticalOptions = LayoutOptions.Center
      };
      // SetValue accepts the untyped resource object; if the lookup finds nothing, the colour is
      // set to null.
      titleLabel.SetValue(Label.TextColorProperty, FindResource("SlateBlue"));
      header.Children.Add(titleLabel);

      var categoryLabel = new Label
      {
        FontSize = 11,
        TextColor = secondaryText,
        VerticalOptions = LayoutOptions.Center,
        Margin = new Thickness(8, 0, 0, 0)
      };
      categoryLabel.SetBinding(Label.TextProperty, new Binding(nameof(ChatMessage.Category)));
      // Visibility follows Category through the converter stored under that key, so the label can
      // hide while its text binding stays in place.
      categoryLabel.SetBinding(VisualElement.IsVisibleProperty,
        new Binding(nameof(ChatMessage.Category), converter: FindResource("IsNotNullOrEmptyConverter") as IValueConverter));
      header.Children.Add(categoryLabel);

      body.Children.Add(header);

      var contentLabel = new Label
      {
        TextColor = Colors.Black,
        FontSize = 16,
        LineBreakMode = LineBreakMode.WordWrap
      };
      contentLabel.SetBinding(Label.TextProperty, new Binding(nameof(ChatMessage.Content)));
      body.Children.Add(contentLabel);

      var confidenceRow = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        Margin = new Thickness(0, 6, 0, 0)
      };
      // The whole row's visibility is driven by ConfidenceScore, so the caption, bar and
      // percentage show or hide together.
      confidenceRow.SetBinding(VisualElement.IsVisibleProperty,
        new Binding(nameof(ChatMessage.ConfidenceScore), converter: FindResource("DoubleToVisibilityConverter") as IValueConverter));

      var confidenceCaption = new Label
      {
        Text = "Confidence:",
        FontSize = 11,
        TextColor = secondaryText
      };
      confidenceRow.Children.Add(confidenceCaption);

      var confidenceBar = new ProgressBar
      {
        WidthRequest = 80,
        HeightRequest = 3,
        ProgressColor = Color.FromArgb("#007AFF"),
        VerticalOptions = LayoutOptions.Center,
        Margin = new Thickness(5, 0, 0, 0)
      };
      // Progress is a 0–1 fraction, so a score of 0.85 fills 85% of the 80-unit bar.
      confidenceBar.SetBinding(ProgressBar.ProgressProperty, new Binding(nameof(ChatMessage.ConfidenceScore)));
      confidenceRow.Children.Add(confidenceBar);

      var confidenceValue = new Label
      {
        FontSize = 11,
        TextColor = secondaryText,
        Margin = new Thickness(5, 0, 0, 0)
      };
      // P0 multiplies by 100 and rounds to no decimals: in the en-US culture, 0.853 shows as 85%.
      confidenceValue.SetBinding(Label.TextProperty,
        new Binding(nameof(ChatMessage.ConfidenceScore), stringFormat: "{0:P0}"));
      confidenceRow.Children.Add(confidenceValue);

      body.Children.Add(confidenceRow);

      var timestampLabel = new Label
      {
        TextColor = secondaryText,
        FontSize = 11,
        HorizontalOptions = LayoutOptions.Start,
        Margin = new Thickness(0, 2, 0, 0)
      };
      // HH gives a 24-hour clock, so a 2:05 PM timestamp shows as 14:05.
      timestampLabel.SetBinding(Label.TextProperty,
        new Binding(nameof(ChatMessage.Timestamp), stringFormat: "{0:HH:mm}"));
      body.Children.Add(timestampLabel);

      bubble.Content = body;
      root.Children.Add(bubble);
      return root;
    }
  }
}
