/*
 * Builds the support chat page entirely in code and binds every control by property path to
 * SupportChatViewModel, so renaming a view-model property breaks the matching binding here. A
 * four-row grid stacks the header, the scrolling chat, the quick replies and the input bar. The
 * suggested-actions card spans all four rows and is added last, so it floats above them at the
 * bottom right. Each chat item picks its bubble through ChatMessageTemplateSelector, which is fed
 * by the template loaders in the other partial. ScrollToBottom waits for layout, then scrolls the
 * chat to its end.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Prinozo.POS.Salon.Converters;
using Prinozo.POS.Salon.ViewModels;
using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Pages
{
    public partial class SupportChatPage : ContentPage
    {
        private ScrollView ChatScrollView;
        private CollectionView MessagesCollectionView;

        public SupportChatPage()
        {
            InitializeComponent();
            // The view model comes from the app's service provider, so it must be registered
            // before this page is built.
            BindingContext = ViewModelLocator.Services.GetRequiredService<SupportChatViewModel>();
        }

        /// <summary>
        /// Converters and templates are stored in Resources under names so they can be looked up by
        /// key, and the same instances are also handed straight to the bindings below.
        /// </summary>
        [MemberNotNull(nameof(ChatScrollView), nameof(MessagesCollectionView))]
        private void InitializeComponent()
        {
            var stringEqualityToColorConverter = new StringEqualityToColorConverter();
            var isGreaterThanZeroConverter = new IntToBoolConverter();
            var boolToColorConverter = new BoolToColorConverter();
            var inverseBoolConverter = new InverseBoolConverter();
            var isNotNullOrEmptyConverter = new IsNotNullOrEmptyConverter();
            var doubleToVisibilityConverter = new IntToBoolConverter();

            var userMessageTemplate = new DataTemplate(LoadUserMessageTemplate);
            var aiMessageTemplate = new DataTemplate(LoadAIMessageTemplate);
            var escalationMessageTemplate = new DataTemplate(LoadEscalationMessageTemplate);

            var messageTemplateSelector = new ChatMessageTemplateSelector
            {
                UserTemplate = userMessageTemplate,
                AITemplate = aiMessageTemplate,
                EscalationTemplate = escalationMessageTemplate
            };

            Resources = new ResourceDictionary
            {
                { "StringEqualityToColorConverter", stringEqualityToColorConverter },
                { "IsGreaterThanZeroConverter", isGreaterThanZeroConverter },
                { "BoolToColorConverter", boolToColorConverter },
                { "InverseBoolConverter", inverseBoolConverter },
                { "IsNotNullOrEmptyConverter", isNotNullOrEmptyConverter },
                { "DoubleToVisibilityConverter", doubleToVisibilityConverter },
                { "UserMessageTemplate", userMessageTemplate },
                { "AIMessageTemplate", aiMessageTemplate },
                { "EscalationMessageTemplate", escalationMessageTemplate },
                { "MessageTemplateSelector", messageTemplateSelector }
            };

            Title = "AI Support Assistant";
            BackgroundColor = Colors.White;

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Header
            var headerGrid = new Grid
            {
                BackgroundColor = Color.FromArgb("#F7F7F7"),
                Padding = new Thickness(15, 10),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(headerGrid, 0);

            var titleStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetColumn(titleStack, 1);

            var statusStack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var botLabel = new Label
            {
                Text = "🤖",
                FontSize = 24,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(botLabel, 0);
            statusStack.Children.Add(botLabel);

            var statusLabel = new Label
            {
                Text = "●",
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center
            };
            statusLabel.SetBinding(Label.TextColorProperty, new Binding("IsServiceAvailable", converter: boolToColorConverter, converterParameter: "#34C759;#FF3B30"));
            statusStack.Children.Add(statusLabel);

            titleStack.Children.Add(statusStack);
            headerGrid.Children.Add(titleStack);

            var languageStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0)
            };
            Grid.SetColumn(languageStack, 2);

            var englishButton = new Button
            {
                Text = "🇺🇸",
                CommandParameter = "en",
                TextColor = Colors.Black,
                FontSize = 16,
                WidthRequest = 35,
                HeightRequest = 35,
                CornerRadius = 17,
                Padding = new Thickness(0)
            };
            englishButton.SetBinding(Button.CommandProperty, new Binding("SetLanguageCommand"));
            englishButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedLanguage", converter: stringEqualityToColorConverter, converterParameter: "en;#007AFF;Transparent"));
            languageStack.Children.Add(englishButton);

            var vietnameseButton = new Button
            {
                Text = "🇻🇳",
                CommandParameter = "vi",
                TextColor = Colors.Black,
                FontSize = 16,
                WidthRequest = 35,
                HeightRequest = 35,
                CornerRadius = 17,
                Padding = new Thickness(0),
                Margin = new Thickness(5, 0, 0, 0)
            };
            vietnameseButton.SetBinding(Button.CommandProperty, new Binding("SetLanguageCommand"));
            vietnameseButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedLanguage", converter: stringEqualityToColorConverter, converterParameter: "vi;#007AFF;Transparent"));
            languageStack.Children.Add(vietnameseButton);

            headerGrid.Children.Add(languageStack);

            var clearButton = new Button
            {
                Text = "Clear",
                BackgroundColor = Colors.Transparent,
                TextColor = Color.FromArgb("#007AFF"),
                FontSize = 16,
                Margin = new Thickness(10, 0)
            };
            Grid.SetColumn(clearButton, 3);
            clearButton.SetBinding(Button.CommandProperty, new Binding("ClearChatCommand"));
            headerGrid.Children.Add(clearButton);

            rootGrid.Children.Add(headerGrid);

            // Chat area
            ChatScrollView = new ScrollView { Padding = new Thickness(15, 10) };
            Grid.SetRow(ChatScrollView, 1);

            var chatStack = new StackLayout();

            var welcomeFrame = new Frame
            {
                Margin = new Thickness(10),
                CornerRadius = 10,
                Padding = new Thickness(15)
            };
            welcomeFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "SurfaceVariant");
            welcomeFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ContextualHelp.WelcomeMessage", converter: isNotNullOrEmptyConverter));

            var welcomeStack = new StackLayout();

            var welcomeLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Italic
            };
            welcomeLabel.SetBinding(Label.TextProperty, new Binding("ContextualHelp.WelcomeMessage"));
            welcomeLabel.SetDynamicResource(Label.TextColorProperty, "OnSurface");
            welcomeStack.Children.Add(welcomeLabel);

            var commonQuestionsView = new CollectionView
            {
                Margin = new Thickness(0, 10, 0, 0),
                ItemTemplate = new DataTemplate(LoadCommonQuestionTemplate)
            };
            commonQuestionsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("ContextualHelp.CommonQuestions"));
            commonQuestionsView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ContextualHelp.CommonQuestions.Count", converter: isGreaterThanZeroConverter));
            welcomeStack.Children.Add(commonQuestionsView);

            welcomeFrame.Content = welcomeStack;
            chatStack.Children.Add(welcomeFrame);

            MessagesCollectionView = new CollectionView { ItemTemplate = messageTemplateSelector };
            MessagesCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Messages"));
            chatStack.Children.Add(MessagesCollectionView);

            var loadingIndicator = new ActivityIndicator { Margin = new Thickness(20) };
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
            loadingIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "Primary");
            chatStack.Children.Add(loadingIndicator);

            ChatScrollView.Content = chatStack;
            rootGrid.Children.Add(ChatScrollView);

            // Quick replies
            var quickRepliesView = new CollectionView
            {
                Margin = new Thickness(10, 5),
                HeightRequest = 50,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 5 },
                ItemTemplate = new DataTemplate(LoadQuickReplyTemplate)
            };
            Grid.SetRow(quickRepliesView, 2);
            quickRepliesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("QuickReplies"));
            quickRepliesView.SetBinding(VisualElement.IsVisibleProperty, new Binding("QuickReplies.Count", converter: isGreaterThanZeroConverter));
            rootGrid.Children.Add(quickRepliesView);

            // Input area
            var inputGrid = new Grid
            {
                Padding = new Thickness(8),
                BackgroundColor = Color.FromArgb("#F7F7F7"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(inputGrid, 3);

            var searchButton = new Button
            {
                Text = "🔍",
                BackgroundColor = Colors.Transparent,
                TextColor = Color.FromArgb("#007AFF"),
                FontSize = 20,
                WidthRequest = 60,
                HeightRequest = 40,
                CornerRadius = 20,
                Margin = new Thickness(0, 0, 8, 0)
            };
            Grid.SetColumn(searchButton, 0);
            searchButton.SetBinding(Button.CommandProperty, new Binding("SearchKnowledgeBaseCommand"));
            searchButton.SetBinding(Button.CommandParameterProperty, new Binding("CurrentMessage"));
            inputGrid.Children.Add(searchButton);

            var entryFrame = new Frame
            {
                BackgroundColor = Colors.White,
                CornerRadius = 20,
                Padding = new Thickness(12, 8),
                HasShadow = false,
                BorderColor = Color.FromArgb("#D1D1D6")
            };
            Grid.SetColumn(entryFrame, 1);

            var messageEntry = new Entry
            {
                Placeholder = "Type your question here",
                BackgroundColor = Colors.Transparent,
                TextColor = Colors.Black,
                PlaceholderColor = Color.FromArgb("#8E8E93"),
                FontSize = 16,
                ReturnType = ReturnType.Send
            };
            messageEntry.SetBinding(Entry.TextProperty, new Binding("CurrentMessage"));
            messageEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("SendMessageCommand"));
            entryFrame.Content = messageEntry;
            inputGrid.Children.Add(entryFrame);

            var sendButton = new Button
            {
                Text = "↑",
                TextColor = Colors.White,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                CornerRadius = 20,
                WidthRequest = 40,
                HeightRequest = 40,
                Margin = new Thickness(8, 0, 0, 0)
            };
            Grid.SetColumn(sendButton, 2);
            sendButton.SetBinding(Button.CommandProperty, new Binding("SendMessageCommand"));
            if (Application.Current?.Resources.TryGetValue("Taupe", out var taupe) == true)
            {
                sendButton.SetValue(VisualElement.BackgroundColorProperty, taupe);
            }
            sendButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsLoading", converter: inverseBoolConverter));
            inputGrid.Children.Add(sendButton);

            rootGrid.Children.Add(inputGrid);

            // Suggested actions
            var suggestedActionsFrame = new Frame
            {
                Opacity = 0.95,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(20),
                CornerRadius = 10,
                Padding = new Thickness(10),
                HasShadow = true
            };
            Grid.SetRowSpan(suggestedActionsFrame, 4);
            suggestedActionsFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("SuggestedActions.Count", converter: isGreaterThanZeroConverter));
            suggestedActionsFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Surface");

            var suggestedActionsStack = new StackLayout();

            var suggestedHeaderGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var suggestedTitleLabel = new Label
            {
                Text = "Suggested Actions",
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(suggestedTitleLabel, 0);
            suggestedTitleLabel.SetDynamicResource(Label.TextColorProperty, "OnSurface");
            suggestedHeaderGrid.Children.Add(suggestedTitleLabel);

            var closeSuggestedButton = new Button
            {
                Text = "✕",
                BackgroundColor = Colors.Transparent,
                FontSize = 14,
                WidthRequest = 30,
                HeightRequest = 30,
                Padding = new Thickness(0)
            };
            Grid.SetColumn(closeSuggestedButton, 1);
            closeSuggestedButton.SetBinding(Button.CommandProperty, new Binding("ClearSuggestedActionsCommand"));
            closeSuggestedButton.SetDynamicResource(Button.TextColorProperty, "Primary");
            suggestedHeaderGrid.Children.Add(closeSuggestedButton);

            suggestedActionsStack.Children.Add(suggestedHeaderGrid);

            var suggestedActionsView = new CollectionView
            {
                MaximumHeightRequest = 200,
                ItemTemplate = new DataTemplate(LoadSuggestedActionTemplate)
            };
            suggestedActionsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("SuggestedActions"));
            suggestedActionsStack.Children.Add(suggestedActionsView);

            suggestedActionsFrame.Content = suggestedActionsStack;
            rootGrid.Children.Add(suggestedActionsFrame);

            Content = rootGrid;
        }

        private async Task ScrollToBottom()
        {
            // The delay lets the CollectionView lay out the added item first; measuring
            // ContentSize straight away would miss its height and stop short of the newest
            // message.
            await Task.Delay(100); // Small delay to ensure UI is updated
            
            // Content that fits the viewport gives no positive offset, so nothing scrolls.
            // Example: content 900, viewport 600 scrolls to 300.
            if (ChatScrollView.ContentSize.Height > ChatScrollView.Height)
            {
                var scrollPosition = ChatScrollView.ContentSize.Height - ChatScrollView.Height;
                ChatScrollView.ScrollToAsync(0, scrollPosition, false);
            }
        }
    }

    // Template Selector for different message types
    public class ChatMessageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? UserTemplate { get; set; }
        public DataTemplate? AITemplate { get; set; }
        public DataTemplate? EscalationTemplate { get; set; }

        protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ChatMessage message)
            {
                // Unknown message types and non-message items fall back to the AI template.
                return message.Type switch
                {
                    MessageType.User => UserTemplate,
                    MessageType.AI => AITemplate,
                    MessageType.Escalation => EscalationTemplate,
                    _ => AITemplate
                };
            }
            return AITemplate;
        }
    }
}
