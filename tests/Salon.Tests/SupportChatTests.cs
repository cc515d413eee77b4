/*
 * Tests the support chat: the full chat page, the floating help widget placed on other pages, and
 * the knowledge base and AI support services behind both. Scenario tests type and tap by visible
 * text, then inspect the SupportChatViewModel bound to the page or widget. Rule tests resolve a
 * service from the started salon and call it on a pool thread. Each test gets its own Salon and
 * disposes of it afterwards.
 */
using Prinozo.POS.Salon.Controls;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Pages;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>S16 (support chat page) and S17 (floating help widget), then the rules they rest on.</summary>
public sealed class SupportChatTests : IDisposable
{
    private readonly Salon _salon = new();

    private void Do(params string[] lines) => _salon.Do(lines);

    /// <summary>
    /// Fails the test unless the page or widget is bound to a SupportChatViewModel.
    /// </summary>
    private static SupportChatViewModel Chat(Element view) => Assert.IsType<SupportChatViewModel>(view.BindingContext);

    public void Dispose() => _salon.Dispose();

    [Fact]
    public void S16_AskSearchActOnTheSupportChatPage()
    {
        _salon.Start();
        Do("go //SupportChatPage", "type Type your question here = How do I book an appointment?", "tap ↑");
        // Messages[0] is the welcome and [1] is the answer to the question, which is classed as
        // Appointments.
        var chat = Chat(_salon.Screen.CurrentPage);
        Assert.Equal("Appointments", chat.Messages[1].Category);

        // Acting on the answer's suggestion adds a navigating message and opens AppointmentPage.
        Do("tap Go to Appointments");
        Assert.Equal("Navigating to //AppointmentPage...", chat.Messages[2].Content);
        Assert.IsType<AppointmentPage>(_salon.Screen.CurrentPage);

        // Going back builds a new page and view model, so the chat is fetched again. The follow-up
        // question becomes message [2], and the thumbs-up appends a thank-you.
        Do("go //SupportChatPage", "type Type your question here = How do I book an appointment?", "tap ↑", "tap Edit Appointment", "tap 👍");
        chat = Chat(_salon.Screen.CurrentPage);
        Assert.Equal("How do I edit an existing appointment?", chat.Messages[2].Content);
        Assert.Equal("Thank you for your feedback! It helps me improve.", chat.Messages[^1].Content);

        Do("type Type your question here = payment terminal", "tap 🔍", "tap Payment Terminal Configuration");
        Assert.StartsWith("**Payment Terminal Configuration**", chat.Messages[^1].Content);

        // The flag switches the quick replies to Vietnamese, and Clear then leaves only the
        // welcome.
        Do("tap 🇻🇳");
        Assert.Equal("Bắt Đầu", chat.QuickReplies[0].Text);
        Do("tap Clear");
        Assert.Equal(new[] { chat.WelcomeMessage }, chat.Messages.Select(m => m.Content));
        Assert.Empty(_salon.Screen.Errors);
    }

    [Fact]
    public void S17_TheFloatingWidgetOffersTipsAndAnswers()
    {
        _salon.Start();
        Do("go //CustomerListPage");
        // The widget sits among the children of the page's root Grid.
        var widget = Assert.Single(((Grid)((ContentPage)_salon.Screen.CurrentPage).Content).Children.OfType<SupportChatWidget>());
        var chat = Chat(widget);
        Do("wait 2"); // the widget's first call to the AI service is a cold one
        Assert.Equal(3, chat.ProactiveSuggestions.Count);
        Assert.Equal("Customers", chat.QuickReplies[0].Category);

        Do("tap 🤖", "pick 3 1", // list 3: the widget's tips, after the page's sort and customer lists
            "type Ask me anything... = How do reward points work?", "tap ↑");
        Assert.True(chat.IsChatVisible);
        // The picked tip is asked as message [1], and the typed question is answered last.
        Assert.Equal("How do I navigate the system?", chat.Messages[1].Content);
        Assert.Contains("How do reward points work?", chat.Messages[^1].Content);

        Do("go //AppointmentPage"); // a page whose root is a ScrollView
        // The page's own root is a ScrollView, yet its Content is now a Grid holding the widget,
        // and the tips follow this page.
        var tips = Chat(Assert.Single(((Grid)((ContentPage)_salon.Screen.CurrentPage).Content).Children.OfType<SupportChatWidget>()));
        Do("wait 1");
        Do("tap 🤖");
        Assert.Equal("How do I schedule an appointment?", tips.ProactiveSuggestions[0].Title);
        Assert.Empty(_salon.Screen.Errors);
    }

    [Fact]
    public void Search_ranks_title_matches_first_and_drops_unrelated_articles()
    {
        var knowledge = _salon.Start().Service<IKnowledgeBaseService>();
        var context = new UserContext { CurrentPage = "OrderPage", Role = UserRole.Staff };

        // Title matches rank first, so payment-terminal-config precedes process-payment. An
        // unrelated word finds nothing, and the third argument caps the results at 2.
        var found = Task.Run(() => knowledge.SearchAsync("payment terminal", context)).Result;
        Assert.Equal(new[] { "payment-terminal-config", "process-payment" }, found.Take(2).Select(a => a.Id));
        Assert.Empty(Task.Run(() => knowledge.SearchAsync("xylophone", context)).Result);
        Assert.Equal(2, Task.Run(() => knowledge.SearchAsync("payment terminal", context, 2)).Result.Count);
    }

    [Fact]
    public void A_problem_report_is_escalated_to_human_support()
    {
        _salon.Start();
        Do("go //SupportChatPage", "type Type your question here = The receipt printer is not working", "tap ↑");
        var chat = Chat(_salon.Screen.CurrentPage);
        // A reported fault ends in an Escalation message whose first suggested action is Contact
        // Human Support.
        Assert.Equal(ChatMessageType.Escalation, chat.Messages[^1].MessageType);
        Assert.Equal("Contact Human Support", chat.SuggestedActions[0].Title);

        Do("tap Contact Human Support");
        Assert.StartsWith("I'm connecting you with our human support team", chat.Messages[^1].Content);
    }

    [Fact]
    public void Quick_replies_follow_the_page_and_the_language()
    {
        var support = _salon.Start().Service<IAISupportService>();
        List<string> Replies(string category, string language) =>
            Task.Run(() => support.GetQuickRepliesAsync(category, UserRole.Staff, language)).Result.Select(r => r.Text).ToList();

        Assert.Equal(new[] { "Cash Payment", "Credit Card", "Gift Card" }, Replies("Payments", "en"));
        Assert.Equal("Đặt Lịch Hẹn", Replies("Appointments", "vi")[0]);
        Assert.Equal(5, Replies("Gift Cards", "en").Count); // no replies of its own: the general ones
        // A null category yields no replies at all, not the general ones.
        Assert.Empty(Replies(null!, "en"));
    }

    [Fact]
    public void Without_the_AI_service_the_chat_says_it_is_unavailable()
    {
        _salon.Screen.Preferences.Set("ApiBaseUrl", "http://127.0.0.1:9/"); // no backend there
        _salon.Start().Do("tap OK"); // the order page could not load its menu
        // The question still gets a reply, an unavailability notice, and the screen records no
        // error.
        Do("go //SupportChatPage", "type Type your question here = How do I log out?", "tap ↑");
        var chat = Chat(_salon.Screen.CurrentPage);
        Assert.False(chat.IsServiceAvailable);
        Assert.Equal("AI service is currently unavailable.", chat.Messages[^1].Content);
        Assert.Empty(_salon.Screen.Errors);
    }
}
