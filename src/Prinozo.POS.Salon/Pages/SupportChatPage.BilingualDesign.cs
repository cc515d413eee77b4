/*
 * Builds the support chat screen in code as a nine-row grid bound to a SupportChatViewModel, with
 * data triggers that show, hide, highlight or disable controls as view-model values change.
 */
using CommunityToolkit.Maui.Views;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;

namespace Prinozo.POS.Salon.Pages
{
    public partial class SupportChatPage : ContentPage
    {
        public SupportChatPage()
        {
            InitializeComponent();
            BindingContext = new Prinozo.POS.Salon.ViewModels.SupportChatViewModel();
        }

        private void InitializeComponent()
        {
            var root = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                Padding = 10,
                RowSpacing = 6
            };

            // Service availability banner
            var unavailableBanner = new Border
            {
                BackgroundColor = Colors.OrangeRed,
                Padding = 8,
                IsVisible = false,
                Content = new Label
                {
                    Text = "Support is currently unavailable",
                    TextColor = Colors.White
                }
            };
            unavailableBanner.Triggers.Add(CreateTrigger(typeof(Border), nameof(SupportChatViewModel.IsServiceAvailable), false, VisualElement.IsVisibleProperty, true));
            root.Add(unavailableBanner, 0, 0);

            // Header: language selection and clear chat
            var englishButton = new Button { Text = "English", CommandParameter = "en" };
            englishButton.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.SetLanguageCommand));
            englishButton.Triggers.Add(CreateTrigger(typeof(Button), nameof(SupportChatViewModel.SelectedLanguage), "en", Button.BackgroundColorProperty, Colors.DodgerBlue));

            var spanishButton = new Button { Text = "Español", CommandParameter = "es" };
            spanishButton.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.SetLanguageCommand));
            spanishButton.Triggers.Add(CreateTrigger(typeof(Button), nameof(SupportChatViewModel.SelectedLanguage), "es", Button.BackgroundColorProperty, Colors.DodgerBlue));

            var clearChatButton = new Button { Text = "Clear" };
            clearChatButton.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.ClearChatCommand));

            var header = new HorizontalStackLayout
            {
                Spacing = 6,
                Children = { englishButton, spanishButton, clearChatButton }
            };
            root.Add(header, 0, 1);

            // Contextual help
            var welcomeLabel = new Label { FontAttributes = FontAttributes.Bold };
            welcomeLabel.SetBinding(Label.TextProperty, "ContextualHelp.WelcomeMessage");
            welcomeLabel.Triggers.Add(CreateTrigger(typeof(Label), "ContextualHelp.WelcomeMessage", null, VisualElement.IsVisibleProperty, false));
            root.Add(welcomeLabel, 0, 2);

            var commonQuestions = new VerticalStackLayout { Spacing = 4 };
            commonQuestions.SetBinding(BindableLayout.ItemsSourceProperty, "ContextualHelp.CommonQuestions");
            BindableLayout.SetItemTemplate(commonQuestions, new DataTemplate(() =>
            {
                var questionLabel = new Label();
                questionLabel.SetBinding(Label.TextProperty, ".");
                return questionLabel;
            }));
            commonQuestions.Triggers.Add(CreateTrigger(typeof(VerticalStackLayout), "ContextualHelp.CommonQuestions.Count", 0, VisualElement.IsVisibleProperty, false));
            root.Add(commonQuestions, 0, 3);

            // Messages
            var messagesView = new CollectionView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var messageLabel = new Label { Padding = 6 };
                    messageLabel.SetBinding(Label.TextProperty, "Text");
                    return messageLabel;
                })
            };
            messagesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SupportChatViewModel.Messages));
            root.Add(messagesView, 0, 4);

            // Loading indicator
            var loadingIndicator = new ActivityIndicator();
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(SupportChatViewModel.IsLoading));
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(SupportChatViewModel.IsLoading));
            root.Add(loadingIndicator, 0, 5);

            // Quick replies
            var quickReplies = new HorizontalStackLayout { Spacing = 6 };
            quickReplies.SetBinding(BindableLayout.ItemsSourceProperty, nameof(SupportChatViewModel.QuickReplies));
            quickReplies.Triggers.Add(CreateTrigger(typeof(HorizontalStackLayout), "QuickReplies.Count", 0, VisualElement.IsVisibleProperty, false));
            BindableLayout.SetItemTemplate(quickReplies, new DataTemplate(() =>
            {
                var replyButton = new Button();
                replyButton.SetBinding(Button.TextProperty, "Text");
                replyButton.SetBinding(Button.CommandParameterProperty, "Text");
                replyButton.SetBinding(Button.CommandProperty, new Binding(
                    nameof(SupportChatViewModel.SearchKnowledgeBaseCommand),
                    source: new RelativeSource(RelativeSourceMode.FindAncestorBindingContext, typeof(SupportChatViewModel))));
                return replyButton;
            }));
            root.Add(quickReplies, 0, 6);

            // Message input
            var messageEntry = new Entry { Placeholder = "Type your message..." };
            messageEntry.SetBinding(Entry.TextProperty, nameof(SupportChatViewModel.CurrentMessage), BindingMode.TwoWay);
            messageEntry.SetBinding(Entry.ReturnCommandProperty, nameof(SupportChatViewModel.SendMessageCommand));

            var sendButton = new Button { Text = "Send" };
            sendButton.Triggers.Add(CreateTrigger(typeof(Button), nameof(SupportChatViewModel.CurrentMessage), string.Empty, VisualElement.IsEnabledProperty, false));
            sendButton.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.SendMessageCommand));
            sendButton.Triggers.Add(CreateTrigger(typeof(Button), nameof(SupportChatViewModel.IsLoading), true, VisualElement.IsEnabledProperty, false));

            var inputRow = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                },
                ColumnSpacing = 6
            };
            inputRow.Add(messageEntry, 0, 0);
            inputRow.Add(sendButton, 1, 0);
            root.Add(inputRow, 0, 7);

            // Suggested actions
            var suggestedActionsPanel = new VerticalStackLayout { Spacing = 4 };
            suggestedActionsPanel.Triggers.Add(CreateTrigger(typeof(VerticalStackLayout), "SuggestedActions.Count", 0, VisualElement.IsVisibleProperty, false));

            var dismissButton = new Button { Text = "Dismiss" };
            dismissButton.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.ClearSuggestedActionsCommand));

            var suggestedActionsHeader = new HorizontalStackLayout
            {
                Spacing = 6,
                Children =
                {
                    new Label { Text = "Suggested actions", FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center },
                    dismissButton
                }
            };

            var suggestedActionsList = new VerticalStackLayout { Spacing = 4 };
            suggestedActionsList.SetBinding(BindableLayout.ItemsSourceProperty, nameof(SupportChatViewModel.SuggestedActions));
            BindableLayout.SetItemTemplate(suggestedActionsList, new DataTemplate(() =>
            {
                var actionLabel = new Label();
                actionLabel.SetBinding(Label.TextProperty, "Title");
                return actionLabel;
            }));

            suggestedActionsPanel.Children.Add(suggestedActionsHeader);
            suggestedActionsPanel.Children.Add(suggestedActionsList);
            root.Add(suggestedActionsPanel, 0, 8);

            Content = root;
        }

        private static DataTrigger CreateTrigger(Type targetType, string path, object value, BindableProperty property, object setterValue)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding(path),
                Value = value
            };
            // Each trigger applies one setter only while the bound value equals Value; for
            // example, Send is disabled while CurrentMessage is empty, and it reverts when the
            // value changes.
            trigger.Setters.Add(new Setter { Property = property, Value = setterValue });
            return trigger;
        }
    }
}
