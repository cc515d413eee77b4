/*
 * Builds the whole widget in code: a root grid holds a round floating button and a chat panel, and
 * the binding context's IsChatVisible shows exactly one of them. Everything else is bound to that
 * context by name, including Messages, ProactiveSuggestions, QuickReplies, CurrentMessage,
 * IsLoading and the chat commands. While the chat is hidden, the root grid is input-transparent so
 * taps reach the page beneath. CascadeInputTransparent is false, so the floating button still
 * takes taps. Application.Current.Resources must already hold "IsGreaterThanZeroConverter" before
 * the widget is built.
 */
using Prinozo.POS.Salon.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Prinozo.POS.Salon.Controls;

/// <summary>
/// Floating support chat button with a compact chat panel.
/// </summary>
public partial class SupportChatWidget : ContentView
{
    /// <summary>
    /// Kept as a field so the message list can be scrolled from code.
    /// </summary>
    private ScrollView CompactChatScrollView;

    /// <summary>
    /// Builds the view in code; the template selector must be created after both message templates.
    /// </summary>
    private void InitializeComponent()
    {
        var inverseBoolConverter = new InverseBoolConverter();
        var stringEqualityToColorConverter = new StringEqualityToColorConverter();
        var userMessageTemplate = new DataTemplate(CreateUserMessageView);
        var aiMessageTemplate = new DataTemplate(CreateAIMessageView);
        var messageTemplateSelector = new CompactMessageTemplateSelector
        {
            UserTemplate = userMessageTemplate,
            AITemplate = aiMessageTemplate
        };

        Resources = new ResourceDictionary
        {
            { "InverseBoolConverter", inverseBoolConverter },
            { "StringEqualityToColorConverter", stringEqualityToColorConverter },
            { "CompactUserMessage", userMessageTemplate },
            { "CompactAIMessage", aiMessageTemplate },
            { "CompactMessageTemplateSelector", messageTemplateSelector }
        };

        var isGreaterThanZeroConverter = (IValueConverter)Application.Current.Resources["IsGreaterThanZeroConverter"];

        var root = new Grid();
        root.SetBinding(VisualElement.InputTransparentProperty, new Binding("IsChatVisible", converter: inverseBoolConverter));
        root.CascadeInputTransparent = false;

        // Floating button
        var floatingButton = new Frame
        {
            InputTransparent = false,
            CornerRadius = 30,
            WidthRequest = 60,
            HeightRequest = 60,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End,
            Margin = new Thickness(20),
            HasShadow = true,
            Padding = new Thickness(0)
        };
        floatingButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsChatVisible", converter: inverseBoolConverter));
        floatingButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");

        var toggleTap = new TapGestureRecognizer();
        toggleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ToggleChatVisibilityCommand"));
        floatingButton.GestureRecognizers.Add(toggleTap);

        var floatingContent = new Grid();
        floatingContent.Children.Add(new Label
        {
            Text = "🤖",
            FontSize = 24,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        });

        var badge = new Frame
        {
            CornerRadius = 10,
            WidthRequest = 20,
            HeightRequest = 20,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Start,
            Margin = new Thickness(0, -5, -5, 0),
            Padding = new Thickness(0)
        };
        badge.SetDynamicResource(VisualElement.BackgroundColorProperty, "Error");
        badge.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProactiveSuggestions.Count", converter: isGreaterThanZeroConverter));

        var badgeLabel = new Label
        {
            TextColor = Colors.White,
            FontSize = 10,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        badgeLabel.SetBinding(Label.TextProperty, new Binding("ProactiveSuggestions.Count"));
        badge.Content = badgeLabel;
        floatingContent.Children.Add(badge);

        floatingButton.Content = floatingContent;
        root.Children.Add(floatingButton);

        // Chat panel
        var chatPanel = new Frame
        {
            InputTransparent = false,
            CornerRadius = 15,
            WidthRequest = 320,
            HeightRequest = 450,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End,
            Margin = new Thickness(20),
            HasShadow = true,
            Padding = new Thickness(0)
        };
        chatPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsChatVisible"));
        chatPanel.SetDynamicResource(VisualElement.BackgroundColorProperty, "Surface");

        var panelGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        // Header
        var header = new Grid
        {
            Padding = new Thickness(15, 8),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        Grid.SetRow(header, 0);
        header.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");

        var title = new StackLayout { Orientation = StackOrientation.Horizontal };
        Grid.SetColumn(title, 0);
        title.Children.Add(new Label { Text = "🤖", FontSize = 16, TextColor = Colors.White });
        title.Children.Add(new Label
        {
            Text = "AI Assistant",
            FontSize = 14,
            FontAttributes = FontAttributes.Bold,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        });
        header.Children.Add(title);

        var languages = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(2, 0)
        };
        Grid.SetColumn(languages, 1);
        languages.Children.Add(CreateLanguageButton("🇺🇸", "en", stringEqualityToColorConverter, new Thickness(0)));
        languages.Children.Add(CreateLanguageButton("🇻🇳", "vi", stringEqualityToColorConverter, new Thickness(2, 0, 0, 0)));
        header.Children.Add(languages);

        var clearButton = new Button
        {
            Text = "🗑",
            BackgroundColor = Colors.Transparent,
            TextColor = Colors.White,
            FontSize = 12,
            WidthRequest = 30,
            Margin = new Thickness(5, 0)
        };
        Grid.SetColumn(clearButton, 2);
        clearButton.SetBinding(Button.CommandProperty, new Binding("ClearChatCommand"));
        header.Children.Add(clearButton);

        var closeButton = new Button
        {
            Text = "✕",
            BackgroundColor = Colors.Transparent,
            TextColor = Colors.White,
            FontSize = 14,
            WidthRequest = 30
        };
        Grid.SetColumn(closeButton, 3);
        closeButton.SetBinding(Button.CommandProperty, new Binding("ToggleChatVisibilityCommand"));
        header.Children.Add(closeButton);

        panelGrid.Children.Add(header);

        // Messages
        CompactChatScrollView = new ScrollView { Margin = new Thickness(5) };
        Grid.SetRow(CompactChatScrollView, 1);

        var messagesStack = new StackLayout();

        var suggestionsView = new CollectionView
        {
            Margin = new Thickness(5),
            ItemTemplate = new DataTemplate(CreateSuggestionView)
        };
        suggestionsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("ProactiveSuggestions"));
        suggestionsView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProactiveSuggestions.Count", converter: isGreaterThanZeroConverter));
        messagesStack.Children.Add(suggestionsView);

        var messagesView = new CollectionView { ItemTemplate = messageTemplateSelector };
        messagesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Messages"));
        messagesStack.Children.Add(messagesView);

        var loadingIndicator = new ActivityIndicator
        {
            Scale = 0.8,
            Margin = new Thickness(10)
        };
        loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
        loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
        loadingIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "Primary");
        messagesStack.Children.Add(loadingIndicator);

        CompactChatScrollView.Content = messagesStack;
        panelGrid.Children.Add(CompactChatScrollView);

        // Quick replies
        var quickRepliesScroll = new ScrollView
        {
            Orientation = ScrollOrientation.Horizontal,
            HeightRequest = 35,
            Margin = new Thickness(5, 0)
        };
        Grid.SetRow(quickRepliesScroll, 2);
        quickRepliesScroll.SetBinding(VisualElement.IsVisibleProperty, new Binding("QuickReplies.Count", converter: isGreaterThanZeroConverter));

        var quickRepliesStack = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 5
        };

        var quickRepliesView = new CollectionView
        {
            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 5 },
            ItemTemplate = new DataTemplate(CreateQuickReplyView)
        };
        quickRepliesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("QuickReplies"));
        quickRepliesStack.Children.Add(quickRepliesView);

        quickRepliesScroll.Content = quickRepliesStack;
        panelGrid.Children.Add(quickRepliesScroll);

        // Input
        var inputGrid = new Grid
        {
            Padding = new Thickness(8, 5),
            BackgroundColor = Color.FromArgb("#F7F7F7"),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        Grid.SetRow(inputGrid, 3);

        var inputFrame = new Frame
        {
            BackgroundColor = Colors.White,
            CornerRadius = 15,
            Padding = new Thickness(8, 5),
            HasShadow = false,
            BorderColor = Color.FromArgb("#D1D1D6"),
            Margin = new Thickness(0, 0, 5, 0)
        };
        Grid.SetColumn(inputFrame, 0);

        var messageEntry = new Entry
        {
            Placeholder = "Ask me anything...",
            BackgroundColor = Colors.Transparent,
            TextColor = Colors.Black,
            PlaceholderColor = Color.FromArgb("#8E8E93"),
            FontSize = 13,
            ReturnType = ReturnType.Send
        };
        messageEntry.SetBinding(Entry.TextProperty, new Binding("CurrentMessage"));
        messageEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("SendMessageCommand"));
        inputFrame.Content = messageEntry;
        inputGrid.Children.Add(inputFrame);

        var sendButton = new Button
        {
            Text = "↑",
            BackgroundColor = Color.FromArgb("#007AFF"),
            TextColor = Colors.White,
            FontSize = 14,
            FontAttributes = FontAttributes.Bold,
            CornerRadius = 15,
            WidthRequest = 30,
            HeightRequest = 30
        };
        Grid.SetColumn(sendButton, 1);
        sendButton.SetBinding(Button.CommandProperty, new Binding("SendMessageCommand"));
        sendButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsLoading", converter: inverseBoolConverter));
        inputGrid.Children.Add(sendButton);

        panelGrid.Children.Add(inputGrid);

        chatPanel.Content = panelGrid;
        root.Children.Add(chatPanel);

        Content = root;
    }

    /// <summary>
    /// The flag button passes its language code as the command parameter to SetLanguageCommand, so
    /// one command serves every flag.
    /// </summary>
    private static Button CreateLanguageButton(string flag, string languageCode, IValueConverter colorConverter, Thickness margin)
    {
        var button = new Button
        {
            Text = flag,
            CommandParameter = languageCode,
            TextColor = Colors.Black,
            FontSize = 12,
            WidthRequest = 25,
            HeightRequest = 25,
            CornerRadius = 12,
            Padding = new Thickness(0),
            Margin = margin
        };
        button.SetBinding(Button.CommandProperty, new Binding("SetLanguageCommand"));
        // The converter parameter packs three parts split by ';': the language code to match
        // against SelectedLanguage, the color when it matches, and the color otherwise, so only
        // the active flag gets a white background.
        button.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedLanguage", converter: colorConverter, converterParameter: $"{languageCode};#FFFFFF;Transparent"));
        return button;
    }

    private static object CreateUserMessageView() => new UserMessageTemplate().LoadDataTemplate();

    private static object CreateAIMessageView() => new IncomingMessageTemplate().LoadDataTemplate();

    private static object CreateSuggestionView() => CreateProactiveSuggestionTemplate().CreateContent();

    /// <summary>A quick reply chip: tapping it sends the reply through the chat's view model.</summary>
    private object CreateQuickReplyView()
    {
        var button = new Button { FontSize = 11, Padding = new Thickness(8, 2), CornerRadius = 12, BackgroundColor = Color.FromArgb("#E9ECEF"), TextColor = Colors.Black };
        button.SetBinding(Button.TextProperty, "Text");
        // Each chip's BindingContext is the quick reply item itself, which has no command. The
        // binding therefore climbs to the nearest ancestor whose BindingContext is a
        // SupportChatViewModel.
        button.SetBinding(Button.CommandProperty, new Binding("SendQuickReplyCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ViewModels.SupportChatViewModel))));
        // "." binds the whole quick reply item, not just its Text, as the command parameter.
        button.SetBinding(Button.CommandParameterProperty, ".");
        return button;
    }

    /// <summary>The user's messages get the user bubble, every other message the assistant's.</summary>
    private class CompactMessageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? UserTemplate { get; set; }
        public DataTemplate? AITemplate { get; set; }

        /// <summary>
        /// Only a ChatMessage with IsFromUser true gets the user template; anything else, including
        /// null or another type, gets AITemplate.
        /// </summary>
        protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) =>
            item is ViewModels.ChatMessage { IsFromUser: true } ? UserTemplate : AITemplate;
    }
}
