/*
 * Creates the chat page's item views in code. Each loader runs once per item and returns a fresh
 * tree whose plain bindings resolve against that item: a ChatMessage, a question string, an
 * article or an action. Commands instead reach the page's SupportChatViewModel through a relative
 * source, so a button's text and parameter come from the item while its command comes from the
 * view model. CommandButton bundles that pairing for the list-style templates.
 */
using Prinozo.POS.Salon.Converters;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

/// <summary>
/// The item templates the code-built layout (.Layout) names: the user's and the escalation bubbles, common
/// questions and suggested actions; the assistant bubble (.AssistantMessageTemplate) and quick replies (.QuickReplyTemplate) come from their pieces.
/// </summary>
public partial class SupportChatPage
{
    /// <summary>
    /// Built anew on each read. It searches up the tree for the nearest ancestor whose binding
    /// context is a SupportChatViewModel, which the page has once its constructor runs.
    /// </summary>
    private static RelativeBindingSource ChatViewModel =>
        new(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SupportChatViewModel));

    /// <summary>
    /// Text and parameter paths resolve on the item, and "." binds the item itself. For example, a
    /// common question string is both the button label and what SendCommonQuestionCommand receives.
    /// </summary>
    private static Button CommandButton(string textPath, string command, string parameterPath)
    {
        var button = new Button { FontSize = 13, Padding = new Thickness(10, 4), CornerRadius = 14, Margin = new Thickness(0, 2) };
        button.SetBinding(Button.TextProperty, new Binding(textPath));
        button.SetBinding(Button.CommandProperty, new Binding(command, source: ChatViewModel));
        button.SetBinding(Button.CommandParameterProperty, new Binding(parameterPath));
        return button;
    }

    private static object LoadUserMessageTemplate()
    {
        var text = new Label { TextColor = Colors.White, FontSize = 16, LineBreakMode = LineBreakMode.WordWrap };
        text.SetBinding(Label.TextProperty, new Binding(nameof(ChatMessage.Content)));
        var time = new Label { TextColor = Color.FromArgb("#E5E5EA"), FontSize = 11, HorizontalOptions = LayoutOptions.End };
        // Formats the timestamp as 24-hour time, e.g. 14:05.
        time.SetBinding(Label.TextProperty, new Binding(nameof(ChatMessage.Timestamp), stringFormat: "{0:HH:mm}"));
        return new Grid
        {
            Margin = new Thickness(50, 5, 10, 5),
            Children =
            {
                new Frame
                {
                    BackgroundColor = Color.FromArgb("#007AFF"), CornerRadius = 18, Padding = new Thickness(12, 8), HasShadow = false,
                    HorizontalOptions = LayoutOptions.End, Content = new StackLayout { Children = { text, time } }
                }
            }
        };
    }

    /// <summary>
    /// The assistant bubble, then the found articles under a knowledge-base search result (tap one to
    /// read it) and the feedback buttons.
    /// </summary>
    private object LoadAIMessageTemplate()
    {
        var articles = new VerticalStackLayout { Margin = new Thickness(10, 0, 50, 0) };
        // The article list binds to the view model's RelatedArticles, not to the message. It shows
        // only where the message's MessageType equals SearchResults, and tapping an article passes
        // its Id.
        articles.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(SupportChatViewModel.RelatedArticles), source: ChatViewModel));
        BindableLayout.SetItemTemplate(articles, new DataTemplate(() =>
            CommandButton(nameof(KnowledgeArticle.Title), nameof(SupportChatViewModel.ShowKnowledgeArticleCommand), nameof(KnowledgeArticle.Id))));
        articles.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ChatMessage.MessageType),
            converter: new IsEqualConverter(), converterParameter: nameof(ChatMessageType.SearchResults)));

        var feedback = new HorizontalStackLayout { Margin = new Thickness(10, 0), Spacing = 4 };
        foreach (var rating in new[] { "👍", "👎" })
        {
            var button = new Button { Text = rating, BackgroundColor = Colors.Transparent, Padding = new Thickness(0), FontSize = 14 };
            button.SetBinding(Button.CommandProperty, new Binding(nameof(SupportChatViewModel.ProvideFeedbackCommand), source: ChatViewModel));
            // Each rating button passes the whole message as its parameter.
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));
            feedback.Children.Add(button);
        }

        // The assistant bubble's loaded content goes through an explicit cast to View, which
        // throws for any other type.
        return new VerticalStackLayout { Children = { (View)new AssistantMessageTemplate().LoadDataTemplate(), articles, feedback } };
    }

    private static object LoadEscalationMessageTemplate()
    {
        var text = new Label { TextColor = Colors.Black, FontSize = 15, LineBreakMode = LineBreakMode.WordWrap };
        text.SetBinding(Label.TextProperty, new Binding(nameof(ChatMessage.Content)));
        return new Frame
        {
            Margin = new Thickness(10, 5, 50, 5), BackgroundColor = Color.FromArgb("#FFF3CD"), BorderColor = Color.FromArgb("#FF9500"),
            CornerRadius = 12, Padding = new Thickness(12, 8), HasShadow = false,
            Content = new StackLayout { Children = { new Label { Text = "⚠️ Human support", FontSize = 13, FontAttributes = FontAttributes.Bold }, text } }
        };
    }

    private static object LoadCommonQuestionTemplate() =>
        CommandButton(".", nameof(SupportChatViewModel.SendCommonQuestionCommand), ".");

    /// <summary>
    /// Builds the quick-reply template and returns its content for each item.
    /// </summary>
    private static object LoadQuickReplyTemplate() => CreateQuickReplyTemplate().CreateContent();

    /// <summary>
    /// Labels the button with the action's title and passes the action itself to
    /// ExecuteActionCommand.
    /// </summary>
    private static object LoadSuggestedActionTemplate() =>
        CommandButton(nameof(SupportAction.Title), nameof(SupportChatViewModel.ExecuteActionCommand), ".");
}
