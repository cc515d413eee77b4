/*
 * Builds the whole support chat widget in code. Every control binds by property name to the view
 * model set as BindingContext, so no chat state is kept here. BuildChatLayout stacks a floating
 * launcher and a chat panel in one root Grid. IsChatVisible shows one or the other, and
 * ToggleChatVisibilityCommand flips it from both the launcher button and the close button.
 * CreateLanguageButton makes the header's language buttons, which send their code to
 * SetLanguageCommand and turn bold when it matches SelectedLanguage.
 */
using System.Net.Http;
using CommunityToolkit.Maui.Converters;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace Prinozo.POS.Salon.Controls
{
    public partial class SupportChatWidget : ContentView
    {
        /// <summary>
        /// Returns null when the BindingContext is missing or of another type. The bindings below
        /// resolve against the BindingContext directly and do not use this property.
        /// </summary>
        public SupportChatViewModel? ViewModel => this?.BindingContext as SupportChatViewModel;

        private void BuildChatLayout()
        {
            // Floating launcher, shown while the chat is closed
            var launcher = new Grid();
            // Inverted so the launcher hides while the chat panel is shown and returns when it
            // closes.
            launcher.SetBinding(IsVisibleProperty, nameof(SupportChatViewModel.IsChatVisible), converter: new InvertedBoolConverter());

            var launcherButton = new Button { Text = "?" };
            launcherButton.SetBinding(IsEnabledProperty, nameof(SupportChatViewModel.IsChatVisible), converter: new InvertedBoolConverter());
            launcherButton.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.ToggleChatVisibilityCommand));
            launcher.Children.Add(launcherButton);

            var badge = new Border();
            // A string path is used because nameof cannot express the nested Count. For example,
            // three suggestions show the badge reading "3", while zero hides it.
            badge.SetBinding(IsVisibleProperty, "ProactiveSuggestions.Count", converter: new IntToBoolConverter());
            var badgeLabel = new Label();
            badgeLabel.SetBinding(Label.TextProperty, "ProactiveSuggestions.Count");
            badge.Content = badgeLabel;
            launcher.Children.Add(badge);

            // Chat panel
            var chatPanel = new VerticalStackLayout();
            // Bound without inversion, so the panel is the exact opposite of the launcher.
            chatPanel.SetBinding(IsVisibleProperty, nameof(SupportChatViewModel.IsChatVisible));

            var header = new HorizontalStackLayout();
            header.Children.Add(CreateLanguageButton("EN", "en"));
            header.Children.Add(CreateLanguageButton("ES", "es"));

            var clearButton = new Button { Text = "Clear" };
            clearButton.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.ClearChatCommand));
            header.Children.Add(clearButton);

            var closeButton = new Button { Text = "✕" };
            closeButton.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.ToggleChatVisibilityCommand));
            header.Children.Add(closeButton);
            chatPanel.Children.Add(header);

            var suggestions = new CollectionView();
            suggestions.SetBinding(ItemsView.ItemsSourceProperty, nameof(SupportChatViewModel.ProactiveSuggestions));
            // The suggestions list collapses when empty, matching the badge on the launcher.
            suggestions.SetBinding(IsVisibleProperty, "ProactiveSuggestions.Count", converter: new IntToBoolConverter());
            chatPanel.Children.Add(suggestions);

            var messages = new CollectionView();
            messages.SetBinding(ItemsView.ItemsSourceProperty, nameof(SupportChatViewModel.Messages));
            chatPanel.Children.Add(messages);

            var loadingIndicator = new ActivityIndicator();
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(SupportChatViewModel.IsLoading));
            loadingIndicator.SetBinding(IsVisibleProperty, nameof(SupportChatViewModel.IsLoading));
            chatPanel.Children.Add(loadingIndicator);

            var quickReplies = new CollectionView();
            // The quick replies list is hidden whenever the view model's list is empty.
            quickReplies.SetBinding(IsVisibleProperty, "QuickReplies.Count", converter: new IntToBoolConverter());
            quickReplies.SetBinding(ItemsView.ItemsSourceProperty, nameof(SupportChatViewModel.QuickReplies));
            chatPanel.Children.Add(quickReplies);

            var inputRow = new HorizontalStackLayout();
            var messageEntry = new Entry();
            // TwoWay keeps typed text flowing into CurrentMessage and lets the view model clear
            // the entry by resetting that property.
            messageEntry.SetBinding(Entry.TextProperty, nameof(SupportChatViewModel.CurrentMessage), BindingMode.TwoWay);
            // Pressing return runs the same send command as the Send button.
            messageEntry.SetBinding(Entry.ReturnCommandProperty, nameof(SupportChatViewModel.SendMessageCommand));
            inputRow.Children.Add(messageEntry);

            var sendButton = new Button { Text = "Send" };
            sendButton.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.SendMessageCommand));
            // Send is disabled while IsLoading is true, for example while a reply is pending.
            sendButton.SetBinding(IsEnabledProperty, nameof(SupportChatViewModel.IsLoading), converter: new InvertedBoolConverter());
            inputRow.Children.Add(sendButton);
            chatPanel.Children.Add(inputRow);

            // The Grid has no rows or columns, so launcher and panel share one cell and overlap.
            // The visibility bindings keep only one of them showing.
            var root = new Grid();
            root.Children.Add(launcher);
            root.Children.Add(chatPanel);
            // Assigning Content replaces the widget's existing visual tree.
            Content = root;
        }

        private static Button CreateLanguageButton(string text, string languageCode)
        {
            // The language code travels as CommandParameter to SetLanguageCommand.
            var button = new Button { Text = text, CommandParameter = languageCode };
            button.SetBinding(Button.CommandProperty, nameof(SupportChatViewModel.SetLanguageCommand));
            // When SelectedLanguage equals this button's code, for example "es", the button turns
            // bold. The setter is undone once the value changes.
            button.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding(nameof(SupportChatViewModel.SelectedLanguage)),
                Value = languageCode,
                Setters = { new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold } }
            });
            return button;
        }
    }
}
