/*
 * View model for an in-app AI support chat. It keeps observable collections of chat messages,
 * quick replies, suggested actions, related articles and proactive suggestions for the UI to bind
 * to. Commands forward user text to IAISupportService and append the user's message and the reply,
 * then refill actions, articles and quick replies from the response. CurrentPageContext and
 * SelectedLanguage are the shared state: CreateUserContextAsync copies both into every service
 * request, and the language is stored in MAUI Preferences so it can be reloaded at start-up.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;
using Prinozo.Mobile.Shared;

namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// ViewModel for the AI support chat interface
/// </summary>
public partial class SupportChatViewModel : ObservableObject
{
    /// <summary>
    /// Injected services: the AI service answers queries and supplies help, replies and workflows,
    /// and the knowledge base service records article views.
    /// </summary>
    private readonly IAISupportService _aiSupportService;
    private readonly IKnowledgeBaseService _knowledgeBaseService;
    private readonly ILogger<SupportChatViewModel> _logger;
    private readonly ITokenService _tokenService;

    /// <summary>
    /// The toolkit generates a public CurrentMessage property from this field, with change
    /// notification; the code below always goes through that generated property. The input box text
    /// is cleared as soon as it is sent.
    /// </summary>
    [ObservableProperty]
    private string currentMessage = string.Empty;

    /// <summary>
    /// Busy flag shared by sending and searching; SendMessageAsync refuses to start while it is
    /// true.
    /// </summary>
    [ObservableProperty]
    private bool isLoading;

    [ObservableProperty]
    private bool isChatVisible;

    /// <summary>
    /// Starts true and is set by the availability check during initialization, or set to false if
    /// initialization throws; nothing in this class reads it back.
    /// </summary>
    [ObservableProperty]
    private bool isServiceAvailable = true;

    /// <summary>
    /// The starting text matches the English greeting from UpdateWelcomeMessageForLanguageAsync;
    /// LoadContextualHelpAsync can later replace it.
    /// </summary>
    [ObservableProperty]
    private string welcomeMessage = "Hi! I'm your AI assistant. How can I help you today?";

    /// <summary>
    /// Replaced as a whole on each call to LoadContextualHelpAsync.
    /// </summary>
    [ObservableProperty]
    private ContextualHelp contextualHelp = new();

    /// <summary>
    /// Page name such as "OrderPage"; it drives GetCurrentFunction, DetermineCategoryFromPage and
    /// the help lookup.
    /// </summary>
    [ObservableProperty]
    private string currentPageContext = "General";

    /// <summary>
    /// "vi" selects the Vietnamese strings built into this class and any other value gets English;
    /// the value is also passed to the service calls and stamped on messages.
    /// </summary>
    [ObservableProperty]
    private string selectedLanguage = "en"; // Default to English

    /// <summary>
    /// Chat messages collection
    /// </summary>
    public ObservableCollection<ChatMessage> Messages { get; } = new();

    /// <summary>
    /// Quick reply suggestions
    /// </summary>
    public ObservableCollection<QuickReply> QuickReplies { get; } = new();

    /// <summary>
    /// Suggested actions from the AI
    /// </summary>
    public ObservableCollection<SupportAction> SuggestedActions { get; } = new();

    /// <summary>
    /// Related knowledge articles
    /// </summary>
    public ObservableCollection<KnowledgeArticle> RelatedArticles { get; } = new();

    /// <summary>
    /// Proactive help suggestions
    /// </summary>
    public ObservableCollection<ProactiveHelpSuggestion> ProactiveSuggestions { get; } = new();

    /// <summary>
    /// Dependencies arrive through constructor injection.
    /// </summary>
    public SupportChatViewModel(
        IAISupportService aiSupportService,
        IKnowledgeBaseService knowledgeBaseService,
        ILogger<SupportChatViewModel> logger,
        ITokenService tokenService)
    {
        _aiSupportService = aiSupportService;
        _knowledgeBaseService = knowledgeBaseService;
        _logger = logger;
        _tokenService = tokenService;

        // Initialization is started but not awaited, so the instance is returned before the
        // language, help and suggestions have loaded, and the collections fill in later.
        InitializeAsync();
    }

    /// <summary>
    /// Initializes the chat system
    /// </summary>
    private async Task InitializeAsync()
    {
        // The order matters: the language must be loaded before the welcome text is chosen, and
        // contextual help comes after the welcome text because it may overwrite it. The load
        // helpers catch and log their own failures, so this catch mostly handles a failing
        // availability check, which also skips the later loads.
        try
        {
            // Load language preference first
            await LoadLanguagePreferenceAsync();
            
            // Update welcome message based on loaded language
            await UpdateWelcomeMessageForLanguageAsync();

            // Check service availability
            IsServiceAvailable = await _aiSupportService.IsServiceAvailableAsync();

            // Load initial contextual help
            await LoadContextualHelpAsync();

            // Load quick replies for current context
            await LoadQuickRepliesAsync();

            // Load proactive suggestions
            await LoadProactiveSuggestionsAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error initializing support chat");
            IsServiceAvailable = false;
        }
    }

    /// <summary>
    /// Sends a message to the AI support system
    /// </summary>
    [RelayCommand]
    public async Task SendMessageAsync()
    {
        // Blank input, or a send that is still running, ends the call early without touching
        // CurrentMessage.
        if (string.IsNullOrWhiteSpace(CurrentMessage) || IsLoading)
            return;

        // The trimmed text is kept locally, so the input box can be cleared before the service
        // call is awaited.
        var userMessage = CurrentMessage.Trim();
        CurrentMessage = string.Empty;

        try
        {
            // Set before anything else, so a second send started during the await is rejected by
            // the guard above.
            IsLoading = true;

            // Add user message to chat
            var userChatMessage = new ChatMessage
            {
                Content = userMessage,
                IsFromUser = true,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.Text,
                Language = SelectedLanguage
            };
            // Added before the service call, so the user's message shows while the reply is
            // pending and stays if the call fails.
            Messages.Add(userChatMessage);

            // Create user context
            var userContext = await CreateUserContextAsync();

            // Process with AI
            var response = await _aiSupportService.ProcessSupportQueryAsync(userMessage, userContext);

            // Add AI response to chat
            var aiMessage = new ChatMessage
            {
                Content = response.Response,
                IsFromUser = false,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.Text,
                ConfidenceScore = response.ConfidenceScore,
                Category = response.Category,
                RequiresEscalation = response.RequiresEscalation,
                Language = SelectedLanguage
            };
            Messages.Add(aiMessage);

            // Update suggested actions
            await UpdateSuggestedActionsAsync(response.SuggestedActions);

            // Update related articles
            await UpdateRelatedArticlesAsync(response.RelatedArticles);

            // Update quick replies based on response category
            await UpdateQuickRepliesAsync(response.Category);

            // Handle escalation if needed
            if (response.RequiresEscalation)
            {
                // Runs after UpdateSuggestedActionsAsync has refilled SuggestedActions, so the
                // escalation action it inserts is not cleared away and ends up first in the list.
                await HandleEscalationAsync(response.EscalationReason);
            }
        }
        catch (Exception ex)
        {
            // Any failure in the query or in the follow-up updates lands here. The error reply is
            // always English and has no Language set.
            _logger.LogError(ex, "Error sending support message");
            
            // Add error message to chat
            var errorMessage = new ChatMessage
            {
                Content = "I'm sorry, I'm experiencing technical difficulties. Please try again or contact human support.",
                IsFromUser = false,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.Error
            };
            Messages.Add(errorMessage);
        }
        finally
        {
            // Runs on success and on failure, so the busy flag is never left set.
            IsLoading = false;
        }
    }

    /// <summary>
    /// Sends a quick reply
    /// </summary>
    [RelayCommand]
    public async Task SendQuickReplyAsync(QuickReply quickReply)
    {
        // Quick replies reuse the normal send path by putting their value into CurrentMessage. If
        // a send is already running, the guard in SendMessageAsync returns and the value stays in
        // the input box.
        if (quickReply == null) return;

        CurrentMessage = quickReply.Value;
        await SendMessageAsync();
    }

    /// <summary>
    /// Sends a common question
    /// </summary>
    [RelayCommand]
    public async Task SendCommonQuestionAsync(string question)
    {
        // Same route as quick replies; blank questions are dropped here before they reach the
        // input box.
        if (string.IsNullOrWhiteSpace(question)) return;

        CurrentMessage = question;
        await SendMessageAsync();
    }

    /// <summary>
    /// Executes a suggested action
    /// </summary>
    [RelayCommand]
    public async Task ExecuteActionAsync(SupportAction action)
    {
        if (action == null) return;

        try
        {
            // Lowercasing makes the match case-insensitive, so "Navigate" and "navigate" both
            // work. A null ActionType throws here and is logged by the catch below.
            switch (action.ActionType.ToLower())
            {
                case "navigate":
                    // Target is taken as a Shell route.
                    await NavigateToPageAsync(action.Target);
                    break;

                case "show_article":
                    // The article id must belong to the current RelatedArticles, or nothing is
                    // shown.
                    await ShowKnowledgeArticleAsync(action.Target);
                    break;

                case "escalate":
                    // Target is not used for escalation; the inserted escalation action has none.
                    await EscalateToHumanSupportAsync();
                    break;

                case "training":
                    await StartTrainingModuleAsync(action.Target);
                    break;

                default:
                    // Unknown types are only logged, with no message in the chat.
                    _logger.LogWarning("Unknown action type: {ActionType}", action.ActionType);
                    break;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error executing action: {ActionType}", action.ActionType);
        }
    }

    /// <summary>
    /// Shows a knowledge article
    /// </summary>
    [RelayCommand]
    public async Task ShowKnowledgeArticleAsync(string articleId)
    {
        try
        {
            // Only the articles already in RelatedArticles are searched, by exact id; an unknown
            // id silently does nothing.
            var article = RelatedArticles.FirstOrDefault(a => a.Id == articleId);
            if (article != null)
            {
                // Add article to chat
                var articleMessage = new ChatMessage
                {
                    Content = $"**{article.Title}**\n\n{article.Summary}\n\n[Full Article Available]",
                    IsFromUser = false,
                    Timestamp = DateTime.Now,
                    MessageType = ChatMessageType.Article,
                    RelatedArticleId = articleId
                };
                // The message is added before the access is recorded, so a failure to record
                // leaves the article visible and is only logged.
                Messages.Add(articleMessage);

                // Record article access
                var userContext = await CreateUserContextAsync();
                await _knowledgeBaseService.RecordArticleAccessAsync(articleId, userContext);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error showing knowledge article: {ArticleId}", articleId);
        }
    }

    /// <summary>
    /// Searches the knowledge base
    /// </summary>
    [RelayCommand]
    public async Task SearchKnowledgeBaseAsync(string searchTerm)
    {
        // Blank terms are ignored. Unlike sending, this method does not check IsLoading before it
        // starts.
        if (string.IsNullOrWhiteSpace(searchTerm)) return;

        try
        {
            IsLoading = true;

            var userContext = await CreateUserContextAsync();
            // The result list replaces RelatedArticles, which is also the pool that
            // ShowKnowledgeArticleAsync looks in.
            var articles = await _aiSupportService.SearchKnowledgeBaseAsync(searchTerm, userContext);

            // Update related articles
            await UpdateRelatedArticlesAsync(articles);

            // Add search results to chat
            var searchMessage = new ChatMessage
            {
                Content = $"Found {articles.Count} articles related to '{searchTerm}':",
                IsFromUser = false,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.SearchResults
            };
            // Only the count goes into the text; for example, 3 results for "refund" give "Found 3
            // articles related to 'refund':". The articles themselves are shown through
            // RelatedArticles.
            Messages.Add(searchMessage);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error searching knowledge base: {SearchTerm}", searchTerm);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Toggles chat visibility
    /// </summary>
    [RelayCommand]
    public async Task ToggleChatVisibilityAsync()
    {
        IsChatVisible = !IsChatVisible;

        // The greeting is added only when the chat opens with an empty history; closing the chat
        // never adds one.
        if (IsChatVisible && !Messages.Any())
        {
            // Add welcome message when chat is first opened
            var welcomeChatMessage = new ChatMessage
            {
                Content = WelcomeMessage,
                IsFromUser = false,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.Welcome
            };
            Messages.Add(welcomeChatMessage);

            // Load contextual help
            await LoadContextualHelpAsync();
        }
    }

    /// <summary>
    /// Clears the chat history
    /// </summary>
    [RelayCommand]
    public async Task ClearChatAsync()
    {
        // Quick replies and proactive suggestions are kept; only the conversation and its
        // response-driven lists are reset.
        Messages.Clear();
        SuggestedActions.Clear();
        RelatedArticles.Clear();
        CurrentMessage = string.Empty;

        // Add welcome message
        var welcomeMessage = new ChatMessage
        {
            Content = WelcomeMessage,
            IsFromUser = false,
            Timestamp = DateTime.Now,
            MessageType = ChatMessageType.Welcome
        };
        // Because the greeting is added back straight away, Messages is not empty afterwards, so
        // ToggleChatVisibilityAsync will not add a second one.
        Messages.Add(welcomeMessage);
    }

    /// <summary>
    /// Clears the suggested actions
    /// </summary>
    [RelayCommand]
    public void ClearSuggestedActions()
    {
        // Only the action list is emptied; the chat history stays.
        SuggestedActions.Clear();
    }

    /// <summary>
    /// Provides feedback about an AI response
    /// </summary>
    [RelayCommand]
    public async Task ProvideFeedbackAsync(object parameter)
    {
        try
        {
            // Add feedback acknowledgment
            var feedbackMessage = new ChatMessage
            {
                Content = "Thank you for your feedback! It helps me improve.",
                IsFromUser = false,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.System
            };
            // Only an acknowledgement is added to the chat; the parameter is not read.
            Messages.Add(feedbackMessage);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error providing feedback");
        }
    }

    /// <summary>
    /// Updates the current page context
    /// </summary>
    [RelayCommand]
    public async Task UpdatePageContextAsync(string pageName)
    {
        // Help and quick replies are reloaded for the new page; proactive suggestions stay as they
        // were loaded.
        CurrentPageContext = pageName;
        await LoadContextualHelpAsync();
        await LoadQuickRepliesAsync();
    }

    /// <summary>
    /// Starts a guided workflow
    /// </summary>
    [RelayCommand]
    public async Task StartGuidedWorkflowAsync(string taskName)
    {
        try
        {
            var userContext = await CreateUserContextAsync();
            // Only the role from the context is sent, along with the task name; the steps go onto
            // the message for the view to render.
            var workflowSteps = await _aiSupportService.CreateGuidedWorkflowAsync(taskName, userContext.Role);

            // Add workflow to chat
            var workflowMessage = new ChatMessage
            {
                Content = "Here's a step-by-step guide for: " + taskName,
                IsFromUser = false,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.Workflow,
                WorkflowSteps = workflowSteps
            };
            Messages.Add(workflowMessage);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error starting guided workflow: {TaskName}", taskName);
        }
    }

    /// <summary>
    /// Dismisses a proactive suggestion
    /// </summary>
    [RelayCommand]
    public async Task DismissProactiveSuggestionAsync(ProactiveHelpSuggestion suggestion)
    {
        if (suggestion != null)
        {
            // The flag is set on the object itself before it is removed, so any other holder of
            // the same instance sees it as dismissed. Remove does nothing if the item is not in
            // the collection.
            suggestion.IsDismissed = true;
            ProactiveSuggestions.Remove(suggestion);
        }
    }

    /// <summary>
    /// Sets the chat language
    /// </summary>
    [RelayCommand]
    public async Task SetLanguageAsync(string languageCode)
    {
        // Exact, case-sensitive comparison: "VI" counts as a change from "vi" and is saved as
        // given.
        if (string.IsNullOrWhiteSpace(languageCode) || SelectedLanguage == languageCode)
            return;

        // Set first so that the save, the greeting and both reloads all use the new code.
        SelectedLanguage = languageCode;
        
        // Save language preference
        await SaveLanguagePreferenceAsync(languageCode);
        
        // Update welcome message for new language
        await UpdateWelcomeMessageForLanguageAsync();
        
        // Reload contextual help for new language
        await LoadContextualHelpAsync();
        // Quick replies are fetched again in the new language for the current page's category.
        await LoadQuickRepliesAsync();
        
        // Add language change notification
        var languageMessage = new ChatMessage
        {
            Content = languageCode == "vi" ? "Ngôn ngữ đã được chuyển sang tiếng Việt. Tôi có thể giúp gì cho bạn?" : "Language switched to English. How can I help you?",
            IsFromUser = false,
            Timestamp = DateTime.Now,
            MessageType = ChatMessageType.System,
            Language = languageCode
        };
        // The notice is Vietnamese only for "vi"; every other code gets the English text.
        Messages.Add(languageMessage);
    }

    /// <summary>
    /// Creates user context for AI processing
    /// </summary>
    private async Task<UserContext> CreateUserContextAsync()
    {
        // The token call is awaited before each context is built, so a failure there reaches the
        // caller's catch.
        await _tokenService.GetValidAccessToken();
        return new UserContext
        {
            UserId = "current-user",
            UserName = "Current User",
            Role = UserRole.Staff,
            CurrentPage = CurrentPageContext,
            CurrentFunction = GetCurrentFunction(),
            RecentActions = GetRecentUserActions(),
            SessionStart = DateTime.Now.AddHours(-1), // Mock session start
            Language = SelectedLanguage
        };
    }

    /// <summary>
    /// Gets the current function based on page context
    /// </summary>
    private string GetCurrentFunction()
    {
        // Maps the page to a function label; for example, "PaymentPage" gives "Payment
        // Processing", and any unlisted page gives "General Navigation".
        return CurrentPageContext switch
        {
            "OrderPage" => "Sales Orders",
            "PaymentPage" => "Payment Processing",
            "AppointmentPage" => "Appointment Management",
            "CustomerListPage" => "Customer Management",
            _ => "General Navigation"
        };
    }

    /// <summary>
    /// Gets recent user actions for context
    /// </summary>
    private List<string> GetRecentUserActions()
    {
        // Returns the same two entries on every call.
        return new List<string> { "Navigation", "View Page" };
    }

    /// <summary>
    /// Loads contextual help for current page
    /// </summary>
    private async Task LoadContextualHelpAsync()
    {
        try
        {
            var userContext = await CreateUserContextAsync();
            ContextualHelp = await _aiSupportService.GetContextualHelpAsync(CurrentPageContext, userContext.Role, SelectedLanguage);
            
            // Update welcome message with localized version
            WelcomeMessage = ContextualHelp.WelcomeMessage ?? (SelectedLanguage == "vi" ? "Xin chào! Tôi có thể giúp gì cho bạn hôm nay?" : "Hi! How can I help you today?");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading contextual help");
        }
    }

    /// <summary>
    /// Loads quick replies for current context
    /// </summary>
    private async Task LoadQuickRepliesAsync()
    {
        try
        {
            var userContext = await CreateUserContextAsync();
            // The category comes from the page; for example, "AppointmentPage" gives
            // "Appointments".
            var category = DetermineCategoryFromPage(CurrentPageContext);
            var replies = await _aiSupportService.GetQuickRepliesAsync(category, userContext.Role, SelectedLanguage);

            // Cleared only after the service call returns, so a failure keeps the previous replies
            // on screen.
            QuickReplies.Clear();
            foreach (var reply in replies)
            {
                QuickReplies.Add(reply);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading quick replies");
        }
    }

    /// <summary>
    /// Loads proactive help suggestions
    /// </summary>
    private async Task LoadProactiveSuggestionsAsync()
    {
        try
        {
            var userContext = await CreateUserContextAsync();
            var suggestions = await _aiSupportService.GetProactiveHelpSuggestionsAsync(userContext);

            // Same rule as the quick replies: the old list is kept if the fetch fails.
            ProactiveSuggestions.Clear();
            foreach (var suggestion in suggestions)
            {
                ProactiveSuggestions.Add(suggestion);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading proactive suggestions");
        }
    }

    /// <summary>
    /// Updates suggested actions in the UI
    /// </summary>
    private async Task UpdateSuggestedActionsAsync(List<SupportAction> actions)
    {
        // Called from SendMessageAsync with the response's list; a null list would throw there and
        // show the error message.
        SuggestedActions.Clear();
        foreach (var action in actions)
        {
            SuggestedActions.Add(action);
        }
    }

    /// <summary>
    /// Updates related articles in the UI
    /// </summary>
    private async Task UpdateRelatedArticlesAsync(List<KnowledgeArticle> articles)
    {
        // Replaces, rather than adds to, the pool used by ShowKnowledgeArticleAsync.
        RelatedArticles.Clear();
        foreach (var article in articles)
        {
            RelatedArticles.Add(article);
        }
    }

    /// <summary>
    /// Updates quick replies based on category
    /// </summary>
    private async Task UpdateQuickRepliesAsync(string category)
    {
        try
        {
            var userContext = await CreateUserContextAsync();
            // The category comes from the AI response, not from the page, so after a reply the
            // quick replies follow the topic. The old list survives if the fetch fails.
            var replies = await _aiSupportService.GetQuickRepliesAsync(category, userContext.Role, SelectedLanguage);

            QuickReplies.Clear();
            foreach (var reply in replies)
            {
                QuickReplies.Add(reply);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating quick replies for category: {Category}", category);
        }
    }

    /// <summary>
    /// Handles escalation to human support
    /// </summary>
    private async Task HandleEscalationAsync(string reason)
    {
        // Add escalation message to chat
        var escalationMessage = new ChatMessage
        {
            Content = "This query requires human assistance. Reason: " + reason + "\n\nWould you like me to connect you with our support team?",
            IsFromUser = false,
            Timestamp = DateTime.Now,
            MessageType = ChatMessageType.Escalation
        };
        // The reason text from the response is joined into the message as is.
        Messages.Add(escalationMessage);

        // Add escalation action
        var escalationAction = new SupportAction
        {
            Title = "Contact Human Support",
            Description = "Connect with our support team",
            ActionType = "escalate",
            Icon = "support_agent",
            IsPrimary = true
        };
        // Inserted at index 0 so the primary escalation action comes before the actions from the
        // response. Its "escalate" type routes back to EscalateToHumanSupportAsync through
        // ExecuteActionAsync.
        SuggestedActions.Insert(0, escalationAction);
    }

    /// <summary>
    /// Navigates to a specific page
    /// </summary>
    private async Task NavigateToPageAsync(string pageRoute)
    {
        try
        {
            // The route is logged before anything else, so it is recorded even if navigation
            // fails.
            _logger.LogInformation("Navigating to page: {PageRoute}", pageRoute);

            // Add navigation message
            var navMessage = new ChatMessage
            {
                Content = $"Navigating to {pageRoute}...",
                IsFromUser = false,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.System
            };
            // The chat says where it goes, then the shell goes to the action's route.
            Messages.Add(navMessage);
            // A navigation failure is caught below, and the "Navigating..." message stays in the
            // chat.
            await Shell.Current.GoToAsync(pageRoute);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error navigating to page: {PageRoute}", pageRoute);
        }
    }

    /// <summary>
    /// Escalates to human support
    /// </summary>
    private async Task EscalateToHumanSupportAsync()
    {
        try
        {
            // Escalation is shown in the chat and written to the log; nothing else is done here.
            var escalationMessage = new ChatMessage
            {
                Content = "I'm connecting you with our human support team. Please describe your issue and someone will assist you shortly.",
                IsFromUser = false,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.System
            };
            Messages.Add(escalationMessage);

            _logger.LogInformation("User escalated to human support");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error escalating to human support");
        }
    }

    /// <summary>
    /// Starts a training module
    /// </summary>
    private async Task StartTrainingModuleAsync(string moduleId)
    {
        try
        {
            // Add training message
            var trainingMessage = new ChatMessage
            {
                Content = $"Starting training module: {moduleId}",
                IsFromUser = false,
                Timestamp = DateTime.Now,
                MessageType = ChatMessageType.Training
            };
            // The module id is shown as given; apart from this message and the log entry, nothing
            // starts the module here.
            Messages.Add(trainingMessage);

            _logger.LogInformation("Started training module: {ModuleId}", moduleId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error starting training module: {ModuleId}", moduleId);
        }
    }

    /// <summary>
    /// Determines category from page name
    /// </summary>
    private string DetermineCategoryFromPage(string pageName)
    {
        // "ReportPage" gets its own "Reports" category here, while GetCurrentFunction treats it as
        // "General Navigation".
        return pageName switch
        {
            "OrderPage" => "Sales",
            "PaymentPage" => "Payments",
            "AppointmentPage" => "Appointments",
            "CustomerListPage" => "Customers",
            "ReportPage" => "Reports",
            _ => "General"
        };
    }

    /// <summary>
    /// Saves language preference to storage
    /// </summary>
    private async Task SaveLanguagePreferenceAsync(string languageCode)
    {
        try
        {
            // Save to Preferences (MAUI's built-in storage)
            Microsoft.Maui.Storage.Preferences.Set("PreferredLanguage", languageCode);
            // The key "PreferredLanguage" must match the one read in LoadLanguagePreferenceAsync.
            _logger.LogInformation("Language preference saved: {Language}", languageCode);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error saving language preference: {Language}", languageCode);
        }
    }

    /// <summary>
    /// Loads language preference from storage
    /// </summary>
    private async Task LoadLanguagePreferenceAsync()
    {
        try
        {
            // With no stored value, Preferences returns the given default, so a first run gets
            // "en".
            var savedLanguage = Microsoft.Maui.Storage.Preferences.Get("PreferredLanguage", "en");
            SelectedLanguage = savedLanguage;
            _logger.LogInformation("Language preference loaded: {Language}", savedLanguage);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading language preference");
            // A failed read falls back to English, so SelectedLanguage always has a value.
            SelectedLanguage = "en"; // Default to English
        }
    }

    /// <summary>
    /// Updates welcome message for current language
    /// </summary>
    private async Task UpdateWelcomeMessageForLanguageAsync()
    {
        try
        {
            // Only "vi" picks the Vietnamese greeting; any other code gets English.
            // LoadContextualHelpAsync may replace this text afterwards.
            WelcomeMessage = SelectedLanguage == "vi" 
                ? "Xin chào! Tôi là trợ lý AI của bạn. Tôi có thể giúp gì cho bạn hôm nay?" 
                : "Hi! I'm your AI assistant. How can I help you today?";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating welcome message for language");
        }
    }
}
