/*
 * Answers in-app support questions for a salon point-of-sale app. It builds a role- and page-aware
 * prompt, sends it to a chat-completion service, and pairs the reply with knowledge base articles,
 * navigation shortcuts, quick replies, a confidence score and an escalation flag. Each query
 * answered without error is kept as a SupportRequest in an in-memory list, which
 * RecordFeedbackAsync later rates and AnalyzeSupportTrendsAsync aggregates over a date range.
 * Other entry points serve page help, proactive tips, training modules and guided workflows,
 * mostly from fixed English or Vietnamese tables chosen by a language code. Most public methods
 * catch their own exceptions, log them and return a fallback value instead of throwing.
 */
using Microsoft.Extensions.Logging;
using Prinozo.POS.Salon.Models;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// Both lists below are per-instance fields, so stored requests and suggestions last only as
    /// long as this object, and feedback or analytics calls see only the requests recorded through
    /// the same instance.
    /// </summary>
    public class AISupportService : IAISupportService
    {
        private readonly IDeepSeekService _deepSeekService;
        private readonly IKnowledgeBaseService _knowledgeBaseService;
        private readonly ILogger<AISupportService> _logger;
        /// <summary>
        /// Each query answered without an exception is appended here. RecordFeedbackAsync looks
        /// entries up by Id, and AnalyzeSupportTrendsAsync filters them by Timestamp.
        /// </summary>
        private readonly List<SupportRequest> _supportRequests = new List<SupportRequest>();
        /// <summary>
        /// Read only by GetProactiveHelpSuggestionsAsync, which takes at most three entries that
        /// are neither shown nor dismissed, fit the user's role and have not expired.
        /// </summary>
        private readonly List<ProactiveHelpSuggestion> _proactiveSuggestions = new List<ProactiveHelpSuggestion>();

        public AISupportService(
            IDeepSeekService deepSeekService,
            IKnowledgeBaseService knowledgeBaseService,
            ILogger<AISupportService> logger)
        {
            _deepSeekService = deepSeekService;
            _knowledgeBaseService = knowledgeBaseService;
            _logger = logger;
        }

        /// <summary>
        /// Works in a fixed order. It builds the system prompt, wraps the query with page context,
        /// asks the chat service, then searches up to five articles and derives actions and quick
        /// replies. The knowledge base search, actions and category use the user's raw words, not
        /// the enhanced prompt, so keyword matching never sees the added context text. The
        /// confidence score needs the article count and the escalation check needs the score, so
        /// those steps must stay after the search. Quick replies come from the two-argument
        /// overload and are therefore always English.
        /// </summary>
        public async Task<AISupportResponse> ProcessSupportQueryAsync(string query, UserContext context)
        {
            // Started before any work, so ResponseTime covers prompt building, the AI call and the
            // search. Time spent on escalation text, recording and logging after ResponseTime is
            // read is not included.
            var stopwatch = Stopwatch.StartNew();
            var response = new AISupportResponse();

            try
            {
                _logger.LogInformation($"Processing support query for user {context.UserName} on page {context.CurrentPage}");

                // Create contextual system message for support
                var systemMessage = CreateContextualSystemMessage(context);

                // Enhance query with context
                var enhancedQuery = await EnhanceQueryWithContextAsync(query, context);

                // Get AI response
                var aiResponse = await _deepSeekService.GetChatCompletionAsync(enhancedQuery, systemMessage);

                // Get relevant knowledge base articles
                var relatedArticles = await _knowledgeBaseService.SearchAsync(query, context, 5);

                // Generate suggested actions
                var suggestedActions = await GenerateSuggestedActionsAsync(query, context, aiResponse);

                // Get quick replies for common follow-ups
                var quickReplies = await GetQuickRepliesAsync(DetermineCategory(query), context.Role);

                response.Response = aiResponse;
                response.SuggestedActions = suggestedActions;
                response.RelatedArticles = relatedArticles;
                response.QuickReplies = quickReplies;
                // DetermineCategory runs again on the same query here and yields the same value
                // that picked the quick replies above.
                response.Category = DetermineCategory(query);
                // Example: two related articles and a reply containing "click" and "try" give 0.5
                // + 0.2 + 0.2 - 0.1 = 0.8.
                response.ConfidenceScore = CalculateConfidenceScore(aiResponse, relatedArticles.Count);
                // Must follow the score assignment because ShouldEscalate reads ConfidenceScore.
                // It also escalates on keywords such as "help", whatever the score.
                response.RequiresEscalation = ShouldEscalate(query, response.ConfidenceScore);
                // Captured here, so ResponseTime is set only on the success path.
                response.ResponseTime = stopwatch.Elapsed;

                // The reason is a fixed message pointing to the support contact address; it does
                // not say which rule triggered escalation.
                if (response.RequiresEscalation)
                {
                    response.EscalationReason = "Complex query requires human assistance. Please contact support@pos-vendor.example for direct technical support.";
                }

                // Record the support request
                var supportRequest = new SupportRequest
                {
                    Query = query,
                    Response = aiResponse,
                    Context = context,
                    Status = SupportRequestStatus.Completed,
                    Category = response.Category
                };

                // Status is always Completed at creation, even when RequiresEscalation is true.
                // Analytics therefore counts a request as escalated only after
                // EscalateSupportRequestAsync changes it.
                _supportRequests.Add(supportRequest);

                _logger.LogInformation($"Support query processed successfully in {stopwatch.ElapsedMilliseconds}ms");
            }
            catch (Exception ex)
            {
                // Any failure in the prompt, AI call, search or helper steps lands here. Fields
                // not yet assigned keep the values AISupportResponse was constructed with, and
                // nothing is added to _supportRequests, so failed queries never reach analytics or
                // accept feedback.
                _logger.LogError(ex, "Error processing support query");
                response.Response = "I'm experiencing technical difficulties. Please try again or contact our human support team at support@pos-vendor.example for immediate assistance.";
                response.RequiresEscalation = true;
                response.EscalationReason = "Technical error in AI processing - contact support@pos-vendor.example";
            }
            finally
            {
                // Stopping has no effect on the returned response. ResponseTime was copied earlier
                // and keeps its constructed value on the failure path.
                stopwatch.Stop();
            }

            return response;
        }

        /// <summary>
        /// Delegates with the language fixed to "en".
        /// </summary>
        public async Task<ContextualHelp> GetContextualHelpAsync(string currentPage, UserRole userRole)
        {
            return await GetContextualHelpAsync(currentPage, userRole, "en");
        }

        /// <summary>
        /// Starts from a page configuration stored in the knowledge base, or builds one with a
        /// welcome message when none exists. It then replaces articles, quick actions and common
        /// questions on whichever object it has. Any exception yields an object carrying only
        /// PageRoute.
        /// </summary>
        public async Task<ContextualHelp> GetContextualHelpAsync(string currentPage, UserRole userRole, string language)
        {
            try
            {
                // The welcome message is generated only when the lookup returns null. A stored
                // configuration keeps its own WelcomeMessage.
                var contextualHelp = await _knowledgeBaseService.GetContextualHelpConfigAsync(currentPage, language) ?? new ContextualHelp
                {
                    PageRoute = currentPage,
                    WelcomeMessage = GetWelcomeMessage(currentPage, userRole, language)
                };
                // These three assignments overwrite whatever the stored configuration held for the
                // same properties.
                contextualHelp.RelevantArticles = await _knowledgeBaseService.GetContextualArticlesAsync(currentPage, "");
                contextualHelp.QuickActions = GetPageSpecificActions(currentPage, userRole);
                // Only OrderPage, PaymentPage and AppointmentPage have their own questions.
                // CustomerListPage has a custom welcome message but still gets the generic three
                // questions.
                contextualHelp.CommonQuestions = GetCommonQuestionsForPage(currentPage, language);

                return contextualHelp;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error getting contextual help for page {currentPage}, language {language}");
                return new ContextualHelp { PageRoute = currentPage };
            }
        }

        /// <summary>
        /// Returns up to ten articles, twice the limit ProcessSupportQueryAsync uses. On failure it
        /// returns an empty list rather than throwing.
        /// </summary>
        public async Task<List<KnowledgeArticle>> SearchKnowledgeBaseAsync(string searchTerm, UserContext context)
        {
            try
            {
                return await _knowledgeBaseService.SearchAsync(searchTerm, context, 10);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error searching knowledge base for term: {searchTerm}");
                return new List<KnowledgeArticle>();
            }
        }

        /// <summary>
        /// Merges three sources in order: tips from recent actions, the current page's tips, and up
        /// to three entries from the stored pool. It then sorts the merged list by Priority and
        /// keeps five. Example: three page tips plus three pool entries make six, and the last one
        /// after sorting is dropped.
        /// </summary>
        public async Task<List<ProactiveHelpSuggestion>> GetProactiveHelpSuggestionsAsync(UserContext context)
        {
            var suggestions = new List<ProactiveHelpSuggestion>();

            try
            {
                // Analyze user's current context and activity
                if (context.RecentActions.Any())
                {
                    // Recent-action analysis runs only when the context lists at least one action.
                    suggestions.AddRange(AnalyzeRecentActions(context));
                }

                // Add page-specific suggestions
                suggestions.AddRange(GetPageSpecificSuggestions(context.CurrentPage, context.Role));

                // Filter by priority and relevance
                var filteredSuggestions = _proactiveSuggestions
                    .Where(s => !s.IsShown && !s.IsDismissed)
                    .Where(s => s.TargetRole <= context.Role)
                    .Where(s => s.ExpiresAt == null || s.ExpiresAt > DateTime.Now)
                    .OrderByDescending(s => s.Priority)
                    .Take(3)
                    .ToList();

                // Only pool entries pass through the shown, dismissed, role and expiry filters;
                // page tips are added unfiltered. The role filter compares the enum's underlying
                // values, and expiry is checked against local DateTime.Now.
                suggestions.AddRange(filteredSuggestions);

                // OrderByDescending is a stable sort, so entries with equal Priority keep their
                // merge order: recent-action tips, then page tips, then pool entries.
                return suggestions.OrderByDescending(s => s.Priority).Take(5).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting proactive help suggestions");
                return new List<ProactiveHelpSuggestion>();
            }
        }

        /// <summary>
        /// Aggregates the stored requests whose Timestamp falls in the range. It reports counts by
        /// status, average rating, per-category rates and the ten most frequent normalised queries.
        /// Any exception yields a new empty SupportAnalytics.
        /// </summary>
        public async Task<SupportAnalytics> AnalyzeSupportTrendsAsync(DateTime startDate, DateTime endDate)
        {
            try
            {
                // Both bounds are inclusive, so a request stamped exactly at startDate or endDate
                // is counted.
                var relevantRequests = _supportRequests
                    .Where(r => r.Timestamp >= startDate && r.Timestamp <= endDate)
                    .ToList();

                // Averages include only ratings above zero. DefaultIfEmpty supplies one null when
                // nothing is rated, so the average becomes 0 instead of throwing. Example: ratings
                // 4 and 5 plus one unrated request average 4.5. The resolution rate casts before
                // dividing, so 3 completed out of 4 gives 75 rather than 0 from integer division.
                // ReportPeriod records when the report was built, not the requested range.
                var analytics = new SupportAnalytics
                {
                    TotalRequests = relevantRequests.Count,
                    ResolvedRequests = relevantRequests.Count(r => r.Status == SupportRequestStatus.Completed),
                    EscalatedRequests = relevantRequests.Count(r => r.Status == SupportRequestStatus.Escalated),
                    AverageRating = (float)relevantRequests.Where(r => r.Rating > 0).DefaultIfEmpty().Average(r => r?.Rating ?? 0),
                    ReportPeriod = DateTime.Now,
                    CategoryTrends = relevantRequests.GroupBy(r => r.Category)
                        .Select(g => new SupportTrend
                        {
                            Category = g.Key,
                            RequestCount = g.Count(),
                            ResolutionRate = (float)g.Count(r => r.Status == SupportRequestStatus.Completed) / g.Count() * 100,
                            AverageRating = (float)g.Where(r => r.Rating > 0).DefaultIfEmpty().Average(r => r?.Rating ?? 0),
                            Trend = DetermineTrend(g.Key, startDate, endDate)
                        })
                        .ToList(),
                    CommonQuestions = relevantRequests
                        .GroupBy(r => NormalizeQuery(r.Query))
                        .OrderByDescending(g => g.Count())
                        .Take(10)
                        .Select(g => g.Key)
                        .ToList()
                };

                return analytics;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error analyzing support trends");
                return new SupportAnalytics();
            }
        }

        /// <summary>
        /// Delegates with the language fixed to "en"; this is the overload ProcessSupportQueryAsync
        /// calls.
        /// </summary>
        public async Task<List<QuickReply>> GetQuickRepliesAsync(string category, UserRole userRole)
        {
            return await GetQuickRepliesAsync(category, userRole, "en");
        }

        /// <summary>
        /// Picks a fixed reply set by lowercased category. Categories with no case, such as
        /// "Staff", "Gift Cards" and "General", fall to the general set of five replies. A null
        /// category makes ToLower throw, which the catch turns into an empty list.
        /// </summary>
        public async Task<List<QuickReply>> GetQuickRepliesAsync(string category, UserRole userRole, string language)
        {
            var quickReplies = new List<QuickReply>();

            try
            {
                // Lowercasing lets the capitalised names from DetermineCategory, such as "Sales",
                // match these lowercase cases.
                switch (category.ToLower())
                {
                    case "sales":
                        quickReplies.AddRange(GetSalesQuickReplies(userRole, language));
                        break;
                    case "payments":
                        quickReplies.AddRange(GetPaymentQuickReplies(userRole, language));
                        break;
                    case "appointments":
                        quickReplies.AddRange(GetAppointmentQuickReplies(userRole, language));
                        break;
                    case "customers":
                        quickReplies.AddRange(GetCustomerQuickReplies(userRole, language));
                        break;
                    case "reports":
                        quickReplies.AddRange(GetReportQuickReplies(userRole, language));
                        break;
                    default:
                        // The general set is the only one with five replies; each other set has
                        // three.
                        quickReplies.AddRange(GetGeneralQuickReplies(userRole, language));
                        break;
                }

                return quickReplies;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error getting quick replies for category {category}, language: {language}");
                return new List<QuickReply>();
            }
        }

        /// <summary>
        /// Asks the chat service for steps as a JSON array and turns the reply into TrainingStep
        /// objects. A failed call returns the fallback steps for the same task.
        /// </summary>
        public async Task<List<TrainingStep>> CreateGuidedWorkflowAsync(string taskName, UserRole userRole)
        {
            try
            {
                var systemMessage = @"You are a training specialist for salon POS software. Create step-by-step instructions for the requested task. Return only a JSON array of training steps with 'title', 'instruction', and 'expectedAction' fields.";

                var userMessage = $@"Create a guided workflow for: {taskName}
User role: {userRole}
Task context: PRINOZO Salon POS System";

                var response = await _deepSeekService.GetChatCompletionAsync(userMessage, systemMessage);

                // ParseTrainingStepsFromAI returns GetFallbackWorkflowSteps(taskName) without
                // reading the reply, so both the success and failure paths give the same single
                // step.
                return ParseTrainingStepsFromAI(response, taskName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error creating guided workflow for task: {taskName}");
                return GetFallbackWorkflowSteps(taskName);
            }
        }

        /// <summary>
        /// Mutates the passed object in place, storing the reason in ErrorMessage and setting
        /// Status to Escalated. If that object is one held in _supportRequests, the change shows up
        /// in later analytics. Nothing is added to the list here.
        /// </summary>
        public async Task<bool> EscalateSupportRequestAsync(SupportRequest request, string escalationReason)
        {
            try
            {
                request.Status = SupportRequestStatus.Escalated;
                request.ErrorMessage = escalationReason;

                _logger.LogWarning($"Support request escalated: {request.Id} - {escalationReason}");

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error escalating support request");
                return false;
            }
        }

        /// <summary>
        /// Returns false when no stored request has the Id, and also when an exception occurs.
        /// </summary>
        public async Task<bool> RecordFeedbackAsync(string requestId, int rating, string feedback)
        {
            try
            {
                // Linear scan that stops at the first matching Id. The rating is stored as given
                // with no range check, and a second call for the same request overwrites the
                // earlier rating and feedback.
                var request = _supportRequests.FirstOrDefault(r => r.Id == requestId);
                if (request != null)
                {
                    request.Rating = rating;
                    request.UserFeedback = feedback;

                    _logger.LogInformation($"Feedback recorded for request {requestId}: {rating} stars");
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error recording feedback for request {requestId}");
                return false;
            }
        }

        /// <summary>
        /// Builds the list on each call from fixed tables; there is no try block here.
        /// </summary>
        public async Task<List<TrainingModule>> GetTrainingModulesAsync(UserRole userRole)
        {
            var modules = new List<TrainingModule>();

            // Add modules based on user role
            switch (userRole)
            {
                // The sets accumulate by role: Staff gets two modules, Manager four, and Owner or
                // Admin five. Any other role value gets an empty list.
                case UserRole.Staff:
                    modules.AddRange(GetStaffTrainingModules());
                    break;
                case UserRole.Manager:
                    modules.AddRange(GetStaffTrainingModules());
                    modules.AddRange(GetManagerTrainingModules());
                    break;
                case UserRole.Owner:
                case UserRole.Admin:
                    modules.AddRange(GetStaffTrainingModules());
                    modules.AddRange(GetManagerTrainingModules());
                    modules.AddRange(GetAdminTrainingModules());
                    break;
            }

            return modules;
        }

        /// <summary>
        /// Only logs the values and returns true; nothing is stored or checked.
        /// </summary>
        public async Task<bool> UpdateTrainingProgressAsync(string userId, string moduleId, bool isCompleted, int score)
        {
            try
            {
                _logger.LogInformation($"Training progress updated - User: {userId}, Module: {moduleId}, Completed: {isCompleted}, Score: {score}");
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating training progress");
                return false;
            }
        }

        /// <summary>
        /// Asks the chat service for module content, and on any exception returns the fallback
        /// module. ParseTrainingModuleFromAI returns CreateFallbackTrainingModule as well, so each
        /// call ends with a module whose Title is the topic and whose Duration is 30 minutes.
        /// </summary>
        public async Task<TrainingModule> GenerateTrainingModuleAsync(string topic, UserRole targetRole)
        {
            try
            {
                var systemMessage = $@"You are an expert trainer for salon POS software. Create comprehensive training content with clear learning objectives and step-by-step instructions.";

                var userMessage = $@"Create a training module for: {topic}
Target role: {targetRole}
Include learning objectives and practical steps.";

                var response = await _deepSeekService.GetChatCompletionAsync(userMessage, systemMessage);

                return ParseTrainingModuleFromAI(response, topic, targetRole);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error generating training module for topic: {topic}");
                return CreateFallbackTrainingModule(topic, targetRole);
            }
        }

        /// <summary>
        /// Concatenates role, page and activity recommendations in that order and keeps the first
        /// five, so earlier sources win when the total exceeds five.
        /// </summary>
        public async Task<List<SupportAction>> GetPersonalizedRecommendationsAsync(UserContext context)
        {
            var recommendations = new List<SupportAction>();

            try
            {
                // Base recommendations on user's role and current activity
                recommendations.AddRange(GetRoleBasedRecommendations(context.Role));
                recommendations.AddRange(GetPageSpecificRecommendations(context.CurrentPage));
                recommendations.AddRange(GetActivityBasedRecommendations(context.RecentActions));

                return recommendations.Take(5).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting personalized recommendations");
                return new List<SupportAction>();
            }
        }

        /// <summary>
        /// Any exception from the availability check is reported as unavailable.
        /// </summary>
        public async Task<bool> IsServiceAvailableAsync()
        {
            try
            {
                return await _deepSeekService.IsServiceAvailableAsync();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Covers the 30 days up to now using local time, with both ends inclusive through
        /// AnalyzeSupportTrendsAsync.
        /// </summary>
        public async Task<SupportAnalytics> GetSupportStatisticsAsync()
        {
            return await AnalyzeSupportTrendsAsync(DateTime.Now.AddDays(-30), DateTime.Now);
        }

        #region Private Methods

        /// <summary>
        /// Only the exact, case-sensitive code "vi" selects the Vietnamese prompt. Any other value,
        /// including "VI", "vi-VN" or null, gets the English one.
        /// </summary>
        private string CreateContextualSystemMessage(UserContext context)
        {
            // Language-specific system messages
            if (context.Language == "vi")
            {
                return CreateVietnameseSystemMessage(context);
            }

            // Interpolated verbatim string: line breaks are kept as written and doubled quotes
            // become single literal quotes. It embeds the role, page, function and the first three
            // recent actions. It also lists the same page routes that
            // GenerateSuggestedActionsAsync uses as navigation targets.
            return $@"You are an expert customer support agent for PRINOZO Salon POS system. 

LANGUAGE INSTRUCTION: Respond in ENGLISH only.

User Context:
- Role: {context.Role}
- Current Page: {context.CurrentPage}
- Current Function: {context.CurrentFunction}
- Recent Actions: {string.Join(", ", context.RecentActions.Take(3))}

Guidelines:
- Provide specific, actionable instructions with exact menu paths and routes
- Reference the current page context when relevant
- Adjust technical detail level based on user role
- Be professional, concise, and solution-oriented
- If you cannot fully resolve the issue, suggest escalation
- Always include specific steps the user can take immediately
- IMPORTANT: The Salon POS app does NOT have settings functionality - always redirect to web portal

CRITICAL SETTINGS INFORMATION:
⚠️ The PRINOZO Salon POS app does NOT provide settings functionality. All system configurations including payment terminals, printers, SMS reminders, staff management, and store settings must be managed through the PRINOZO Web Portal at https://portal.pos-vendor.example. Only administrators and managers can access the portal. Settings sync automatically to the POS app within 5-10 minutes.

HUMAN SUPPORT & ADDITIONAL SERVICES:
📧 For human support and technical assistance, contact: support@pos-vendor.example
⭐ For customer reviews and business reputation management, register a free business owner account at: https://reviews.pos-vendor.example
🔧 For system settings and configuration, use the web portal at: https://portal.pos-vendor.example

NAVIGATION STRUCTURE:
The app uses a hamburger menu (☰) with the following sections and routes:

**SALES SECTION:**
- Sales - Services (Route: OrderPage) - Create service orders
- Sales - GiftCards (Route: GiftCardSalesPage) - Sell gift cards  
- Gift Card Information (Route: GiftCardInfoPage) - View gift card details

**ORDERS SECTION:**
- Order List (Route: OrderListPage) - View and manage existing orders

**CUSTOMERS SECTION:**
- WaitList (Route: CustomerSignInListPage) - Manage customer waitlist
- Appointments (Route: AppointmentPage) - Schedule and manage appointments

**SHIFT MANAGEMENT:**
- Shift Manager (Route: ShiftPage) - Manage staff schedules

**OPERATION REPORTS:**
- Sales Report (Route: SaleReportPage) - Sales performance metrics
- Payment Report (Route: PaymentReportPage) - Payment method analytics
- Staff Revenue (Route: UserRevenuePage) - Individual staff performance
- 🤖 AI Sales Analytics (Route: SalesAnalyticsPage) - AI-powered insights

**CUSTOMER REPORTS:**
- Active Customers (Route: CustomerReportPage) - Customer engagement metrics
- Low-Visit Customers (Route: NonVisitCustomerReportPage) - Re-engagement targets
- Customer List (Route: CustomerListPage) - Complete customer database

**PAYMENT FLOWS:**
- From Order List: OrderListPage → PaymentPage → CreditCardPaymentPage → TipAllocatePage
- From Order Creation: OrderPage → PaymentPage → CreditCardPaymentPage → TipAllocatePage
- Gift Card Flow: GiftCardSalesPage → GiftCardPaymentPage → GiftCardActivationPage

**APPOINTMENT WIZARD:**
- appointment-wizard/service-selection - Choose services
- appointment-wizard/date-staff-selection - Pick date and staff
- appointment-wizard/time-slot-selection - Select time slots with AI optimization
- appointment-wizard/customer-info - Enter customer details

**AI ASSISTANT ACCESS:**
- Located in the header below the logo in the hamburger menu
- Always accessible for help with navigation and system usage

**NAVIGATION COMMANDS:**
When users ask about navigation, provide exact routes and menu paths. Examples:
- ""Go to Sales - Services"" means ""Open hamburger menu → Sales → Sales - Services (OrderPage)""
- ""Navigate to appointments"" means ""Open hamburger menu → Customers → Appointments (AppointmentPage)""
- ""View sales report"" means ""Open hamburger menu → Operation Reports → Sales Report (SaleReportPage)""

System Features:
- Multi-tenant salon POS with appointment scheduling
- Payment processing (Cash, Credit Card, Gift Card, Reward Points)
- Customer management with loyalty program
- AI-powered sales analytics and appointment optimization
- Staff management and reporting
- Cross-platform (Windows/Android) with touch interface
- Web-based configuration portal for all settings";
        }

        /// <summary>
        /// Vietnamese counterpart of the English prompt, with the same sections and the same four
        /// interpolated context fields.
        /// </summary>
        private string CreateVietnameseSystemMessage(UserContext context)
        {
            return $@"Bạn là chuyên gia hỗ trợ khách hàng cho hệ thống PRINOZO Salon POS.

HƯỚNG DẪN NGÔN NGỮ: Chỉ trả lời bằng TIẾNG VIỆT.

Thông tin người dùng:
- Vai trò: {context.Role}
- Trang hiện tại: {context.CurrentPage}
- Chức năng hiện tại: {context.CurrentFunction}
- Hành động gần đây: {string.Join(", ", context.RecentActions.Take(3))}

Nguyên tắc:
- Cung cấp hướng dẫn cụ thể, khả thi với đường dẫn menu và route chính xác
- Tham chiếu ngữ cảnh trang hiện tại khi phù hợp
- Điều chỉnh mức độ chi tiết kỹ thuật dựa trên vai trò người dùng
- Chuyên nghiệp, ngắn gọn và tập trung vào giải pháp
- Nếu không thể giải quyết hoàn toàn vấn đề, đề xuất chuyển escalation
- Luôn bao gồm các bước cụ thể mà người dùng có thể thực hiện ngay lập tức
- QUAN TRỌNG: Ứng dụng Salon POS KHÔNG có chức năng cài đặt - luôn chuyển hướng đến web portal

THÔNG TIN CÀI ĐẶT QUAN TRỌNG:
⚠️ Ứng dụng PRINOZO Salon POS KHÔNG cung cấp chức năng cài đặt. Tất cả cấu hình hệ thống bao gồm terminal thanh toán, máy in, nhắc nhở SMS, quản lý nhân viên và cài đặt cửa hàng phải được quản lý thông qua PRINOZO Web Portal tại https://portal.pos-vendor.example. Chỉ quản trị viên và quản lý mới có thể truy cập portal. Cài đặt sẽ tự động đồng bộ đến ứng dụng POS trong vòng 5-10 phút.

HỖ TRỢ CON NGƯỜI & DỊCH VỤ BỔ SUNG:
📧 Để được hỗ trợ con người và hỗ trợ kỹ thuật, liên hệ: support@pos-vendor.example
⭐ Để đánh giá khách hàng và quản lý danh tiếng doanh nghiệp, đăng ký tài khoản chủ doanh nghiệp miễn phí tại: https://reviews.pos-vendor.example
🔧 Để cài đặt hệ thống và cấu hình, sử dụng web portal tại: https://portal.pos-vendor.example

CẤU TRÚC ĐIỀU HƯỚNG:
Ứng dụng sử dụng menu hamburger (☰) với các phần và route sau:

**PHẦN BÁN HÀNG:**
- Sales - Services (Route: OrderPage) - Tạo đơn hàng dịch vụ
- Sales - GiftCards (Route: GiftCardSalesPage) - Bán thẻ quà tặng
- Gift Card Information (Route: GiftCardInfoPage) - Xem thông tin thẻ quà tặng

**PHẦN ĐỀN HÀNG:**
- Order List (Route: OrderListPage) - Xem và quản lý đơn hàng hiện có

**PHẦN KHÁCH HÀNG:**
- WaitList (Route: CustomerSignInListPage) - Quản lý danh sách chờ khách hàng
- Appointments (Route: AppointmentPage) - Lên lịch và quản lý cuộc hẹn

**QUẢN LÝ CA LÀM:**
- Shift Manager (Route: ShiftPage) - Quản lý lịch trình nhân viên

**BÁO CÁO VẬN HÀNH:**
- Sales Report (Route: SaleReportPage) - Số liệu hiệu suất bán hàng
- Payment Report (Route: PaymentReportPage) - Phân tích phương thức thanh toán
- Staff Revenue (Route: UserRevenuePage) - Hiệu suất nhân viên cá nhân
- 🤖 AI Sales Analytics (Route: SalesAnalyticsPage) - Thông tin chi tiết được hỗ trợ bởi AI

**BÁO CÁO KHÁCH HÀNG:**
- Active Customers (Route: CustomerReportPage) - Số liệu tương tác khách hàng
- Low-Visit Customers (Route: NonVisitCustomerReportPage) - Mục tiêu tái tương tác
- Customer List (Route: CustomerListPage) - Cơ sở dữ liệu khách hàng hoàn chỉnh

**LUỒNG THANH TOÁN:**
- Từ Danh sách Đơn hàng: OrderListPage → PaymentPage → CreditCardPaymentPage → TipAllocatePage
- Từ Tạo Đơn hàng: OrderPage → PaymentPage → CreditCardPaymentPage → TipAllocatePage
- Luồng Thẻ Quà tặng: GiftCardSalesPage → GiftCardPaymentPage → GiftCardActivationPage

**WIZARD CUỘC HẸN:**
- appointment-wizard/service-selection - Chọn dịch vụ
- appointment-wizard/date-staff-selection - Chọn ngày và nhân viên
- appointment-wizard/time-slot-selection - Chọn khung giờ với tối ưu hóa AI
- appointment-wizard/customer-info - Nhập thông tin khách hàng

**TRUY CẬP TRỢ LÝ AI:**
- Nằm trong header bên dưới logo trong menu hamburger
- Luôn có thể truy cập để được trợ giúp điều hướng và sử dụng hệ thống

**LỆNH ĐIỀU HƯỚNG:**
Khi người dùng hỏi về điều hướng, cung cấp route và đường dẫn menu chính xác. Ví dụ:
- ""Đi đến Sales - Services"" có nghĩa là ""Mở menu hamburger → Sales → Sales - Services (OrderPage)""
- ""Điều hướng đến cuộc hẹn"" có nghĩa là ""Mở menu hamburger → Customers → Appointments (AppointmentPage)""
- ""Xem báo cáo bán hàng"" có nghĩa là ""Mở menu hamburger → Operation Reports → Sales Report (SaleReportPage)""

Tính năng Hệ thống:
- POS salon đa khách hàng với lên lịch cuộc hẹn
- Xử lý thanh toán (Tiền mặt, Thẻ tín dụng, Thẻ quà tặng, Điểm thưởng)
- Quản lý khách hàng với chương trình khách hàng thân thiết
- Phân tích bán hàng và tối ưu hóa cuộc hẹn được hỗ trợ bởi AI
- Quản lý nhân viên và báo cáo
- Đa nền tảng (Windows/Android) với giao diện cảm ứng
- Portal cấu hình dựa trên web cho tất cả cài đặt";
        }

        /// <summary>
        /// Example: page "OrderPage", function "Checkout" and actions a, b, c, d produce "User is
        /// currently on OrderPage working with Checkout. Recent actions: a, b, c." followed by a
        /// blank line and "User question: " plus the query. The function part is skipped when it is
        /// null or empty, and the actions part when the list is empty.
        /// </summary>
        private async Task<string> EnhanceQueryWithContextAsync(string query, UserContext context)
        {
            var contextInfo = $@"User is currently on {context.CurrentPage}";

            if (!string.IsNullOrEmpty(context.CurrentFunction))
            {
                contextInfo += $" working with {context.CurrentFunction}";
            }

            if (context.RecentActions.Any())
            {
                contextInfo += $". Recent actions: {string.Join(", ", context.RecentActions.Take(3))}";
            }

            // Add critical context for settings-related queries
            if (IsSettingsRelatedQuery(query))
            {
                // Appended before the closing period, so the settings warning sits inside the
                // context block above the user's question.
                contextInfo += "\n\n⚠️ CRITICAL: This appears to be a settings-related query. The user MUST be redirected to the web portal at https://portal.pos-vendor.example as the POS app has NO settings functionality.";
            }

            return $"{contextInfo}.\n\nUser question: {query}";
        }

        /// <summary>
        /// The boundary applies only before each keyword, so prefixes still match: "config" matches
        /// "configure" and "port" matches "portal". A keyword inside a longer word does not match;
        /// "information" does not match "format". "where is" matches any location question, such as
        /// "Where is the sales report?".
        /// </summary>
        private bool IsSettingsRelatedQuery(string query)
        {
            var settingsKeywords = new[] {
                "setting", "settings", "configure", "configuration", "config", "setup", "admin",
                "printer", "terminal", "payment", "sms", "reminder", "twilio", "ip address", "port",
                "network", "receipt", "format", "merchant", "account", "where is", "how to change",
                "modify", "edit settings", "preferences", "options"
            };

            var lowerQuery = query.ToLower();
            // Each keyword must start at a word boundary, so "port" does not match "report",
            // "support" or "important". "payment" or "account" still match ordinary sales
            // questions. When any keyword matches, the portal redirection warning is added to
            // the prompt.
            return settingsKeywords.Any(keyword => Regex.IsMatch(lowerQuery, @"\b" + Regex.Escape(keyword.ToLower())));
        }

        private async Task<List<SupportAction>> GenerateSuggestedActionsAsync(string query, UserContext context, string aiResponse)
        {
            var actions = new List<SupportAction>();

            // Analyze query and generate appropriate navigation actions
            if (query.ToLower().Contains("order") || query.ToLower().Contains("sale") || query.ToLower().Contains("service"))
            {
                // "sale" also matches "sales report", so a report question gets this action as
                // well as the Sales Report one further down.
                actions.Add(new SupportAction
                {
                    Title = "Go to Sales - Services",
                    Description = "Navigate to service order creation (OrderPage)",
                    ActionType = "navigate",
                    Target = "//OrderPage",
                    Icon = "receipt",
                    IsPrimary = true
                });
            }

            if (query.ToLower().Contains("gift card") || query.ToLower().Contains("giftcard"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Go to Gift Card Sales",
                    Description = "Navigate to gift card sales (GiftCardSalesPage)",
                    ActionType = "navigate",
                    Target = "//GiftCardSalesPage",
                    Icon = "card_giftcard"
                });
            }

            if (query.ToLower().Contains("order list") || query.ToLower().Contains("existing order"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Go to Order List",
                    Description = "View and manage existing orders (OrderListPage)",
                    ActionType = "navigate",
                    Target = "//OrderListPage",
                    Icon = "list"
                });
            }

            // "pay" is a substring test and already covers "payment"; words such as "repay" match
            // too.
            if (query.ToLower().Contains("payment") || query.ToLower().Contains("pay"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Process Payment",
                    Description = "Navigate to payment processing",
                    ActionType = "navigate",
                    Target = "PaymentPage",
                    Icon = "credit_card"
                });
            }

            // "book" also matches "booking" and "notebook".
            if (query.ToLower().Contains("appointment") || query.ToLower().Contains("schedule") || query.ToLower().Contains("book"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Go to Appointments",
                    Description = "Navigate to appointment management (AppointmentPage)",
                    ActionType = "navigate",
                    Target = "//AppointmentPage",
                    Icon = "calendar_today"
                });
            }

            // "sign in" also matches "sign into" or "sign in sheet".
            if (query.ToLower().Contains("waitlist") || query.ToLower().Contains("wait list") || query.ToLower().Contains("sign in"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Go to WaitList",
                    Description = "Navigate to customer waitlist (CustomerSignInListPage)",
                    ActionType = "navigate",
                    Target = "//CustomerSignInListPage",
                    Icon = "queue"
                });
            }

            if (query.ToLower().Contains("customer list") || query.ToLower().Contains("customer database"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Go to Customer List",
                    Description = "Navigate to customer database (CustomerListPage)",
                    ActionType = "navigate",
                    Target = "//CustomerListPage",
                    Icon = "people"
                });
            }

            if (query.ToLower().Contains("sales report") || query.ToLower().Contains("sales analytics"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Go to Sales Report",
                    Description = "Navigate to sales performance metrics (SaleReportPage)",
                    ActionType = "navigate",
                    Target = "//SaleReportPage",
                    Icon = "bar_chart"
                });
            }

            if (query.ToLower().Contains("ai analytics") || query.ToLower().Contains("ai sales"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Go to AI Sales Analytics",
                    Description = "Navigate to AI-powered sales insights (SalesAnalyticsPage)",
                    ActionType = "navigate",
                    Target = "//SalesAnalyticsPage",
                    Icon = "analytics"
                });
            }

            if (query.ToLower().Contains("shift") || query.ToLower().Contains("staff schedule"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Go to Shift Manager",
                    Description = "Navigate to staff schedule management (ShiftPage)",
                    ActionType = "navigate",
                    Target = "//ShiftPage",
                    Icon = "schedule"
                });
            }

            // Any query containing "step by step" gets the wizard action, whatever topic it is
            // about.
            if (query.ToLower().Contains("appointment wizard") || query.ToLower().Contains("step by step"))
            {
                actions.Add(new SupportAction
                {
                    Title = "Start Appointment Wizard",
                    Description = "Use guided appointment creation process",
                    ActionType = "navigate",
                    Target = "appointment-wizard",
                    Icon = "assistant"
                });
            }

            return actions;
        }

        /// <summary>
        /// Returns the first category whose words match, so the order of checks decides ties.
        /// Example: "customer service" returns "Sales" because "service" is tested before
        /// "customer".
        /// </summary>
        private string DetermineCategory(string query)
        {
            var lowerQuery = query.ToLower();

            if (lowerQuery.Contains("order") || lowerQuery.Contains("sale") || lowerQuery.Contains("service"))
                return "Sales";
            // "card" is tested here, so "gift card" and "giftcard" queries return "Payments"
            // before the Gift Cards test is reached.
            if (lowerQuery.Contains("payment") || lowerQuery.Contains("cash") || lowerQuery.Contains("card"))
                return "Payments";
            if (lowerQuery.Contains("appointment") || lowerQuery.Contains("schedule") || lowerQuery.Contains("book"))
                return "Appointments";
            if (lowerQuery.Contains("customer") || lowerQuery.Contains("client"))
                return "Customers";
            if (lowerQuery.Contains("report") || lowerQuery.Contains("analytics"))
                return "Reports";
            if (lowerQuery.Contains("staff") || lowerQuery.Contains("employee"))
                return "Staff";
            if (lowerQuery.Contains("gift card") || lowerQuery.Contains("giftcard"))
                return "Gift Cards";

            return "General";
        }

        /// <summary>
        /// Starts at 0.5, adds 0.2 when any article was found, adds 0.2 for actionable wording and
        /// subtracts 0.1 for hedging. The result therefore lies between 0.4 and 0.9. Contains is
        /// case-sensitive, so "Click" at the start of a sentence does not count.
        /// </summary>
        private float CalculateConfidenceScore(string aiResponse, int relatedArticlesCount)
        {
            var score = 0.5f; // Base score

            // Increase score based on factors
            if (relatedArticlesCount > 0)
                score += 0.2f;

            if (aiResponse.Contains("navigate to") || aiResponse.Contains("click") || aiResponse.Contains("select"))
                score += 0.2f; // Actionable response

            if (aiResponse.Contains("might") || aiResponse.Contains("possibly") || aiResponse.Contains("try"))
                score -= 0.1f; // Uncertain language

            // Clamps the score to the range 0 to 1.
            return Math.Min(1.0f, Math.Max(0.0f, score));
        }

        /// <summary>
        /// Escalates when the score is below 0.3, or when the lowercased query contains any of the
        /// listed words.
        /// </summary>
        private bool ShouldEscalate(string query, float confidenceScore)
        {
            // Escalate if confidence is low
            if (confidenceScore < 0.3f)
                return true;

            // Check for complex technical issues
            var complexKeywords = new[] { "error", "crash", "bug", "broken", "not working", "help", "urgent" };
            // Plain substring test: "errors" matches "error" and "helpful" matches "help".
            // Example: "Can you help me add a service?" escalates whatever the confidence score.
            return complexKeywords.Any(keyword => query.ToLower().Contains(keyword));
        }

        private string GetWelcomeMessage(string currentPage, UserRole userRole)
        {
            return GetWelcomeMessage(currentPage, userRole, "en");
        }

        /// <summary>
        /// Matches the page name exactly and case-sensitively against four pages, with a generic
        /// greeting for any other page. Only "vi" selects Vietnamese; the role is not read.
        /// </summary>
        private string GetWelcomeMessage(string currentPage, UserRole userRole, string language)
        {
            if (language == "vi")
            {
                return currentPage switch
                {
                    "OrderPage" => "Chào mừng đến với Đơn hàng Bán lẻ! Tôi có thể giúp bạn tạo đơn hàng, thêm dịch vụ và xử lý thanh toán.",
                    "AppointmentPage" => "Chào mừng đến với Cuộc hẹn! Tôi có thể giúp bạn lên lịch, chỉnh sửa và quản lý cuộc hẹn.",
                    "PaymentPage" => "Chào mừng đến với Thanh toán! Tôi có thể giúp bạn xử lý các phương thức thanh toán khác nhau và xử lý giao dịch.",
                    "CustomerListPage" => "Chào mừng đến với Quản lý Khách hàng! Tôi có thể giúp bạn tìm khách hàng, quản lý thông tin và theo dõi điểm thành viên.",
                    _ => "Xin chào! Tôi ở đây để giúp bạn với hệ thống PRINOZO Salon POS. Tôi có thể hỗ trợ gì cho bạn hôm nay?"
                };
            }

            return currentPage switch
            {
                "OrderPage" => "Welcome to Sales Orders! I can help you create orders, add services, and process payments.",
                "AppointmentPage" => "Welcome to Appointments! I can help you schedule, edit, and manage appointments.",
                "PaymentPage" => "Welcome to Payments! I can help you process different payment methods and handle transactions.",
                "CustomerListPage" => "Welcome to Customer Management! I can help you find customers, manage their information, and track loyalty points.",
                _ => "Hi! I'm here to help you with the PRINOZO Salon POS system. What can I assist you with today?"
            };
        }

        private List<SupportAction> GetPageSpecificActions(string currentPage, UserRole userRole)
        {
            return new List<SupportAction>();
        }

        private List<string> GetCommonQuestionsForPage(string currentPage)
        {
            return GetCommonQuestionsForPage(currentPage, "en");
        }

        /// <summary>
        /// Every branch returns exactly three questions. Pages other than the three named ones get
        /// the generic navigation, help and logout questions.
        /// </summary>
        private List<string> GetCommonQuestionsForPage(string currentPage, string language)
        {
            if (language == "vi")
            {
                return currentPage switch
                {
                    "OrderPage" => new List<string>
                    {
                        "Làm thế nào để tạo đơn hàng mới?",
                        "Làm thế nào để thêm dịch vụ vào đơn hàng?",
                        "Làm thế nào để thay đổi giá dịch vụ?"
                    },
                    "PaymentPage" => new List<string>
                    {
                        "Làm thế nào để xử lý thanh toán bằng tiền mặt?",
                        "Làm thế nào để xử lý thanh toán bằng thẻ tín dụng?",
                        "Làm thế nào để sử dụng thẻ quà tặng?"
                    },
                    "AppointmentPage" => new List<string>
                    {
                        "Làm thế nào để lên lịch cuộc hẹn?",
                        "Làm thế nào để chỉnh sửa cuộc hẹn?",
                        "Làm thế nào để xem lịch trình nhân viên?"
                    },
                    _ => new List<string>
                    {
                        "Làm thế nào để điều hướng hệ thống?",
                        "Tôi có thể tìm trợ giúp ở đâu?",
                        "Làm thế nào để đăng xuất?"
                    }
                };
            }

            return currentPage switch
            {
                "OrderPage" => new List<string>
                {
                    "How do I create a new order?",
                    "How do I add services to an order?",
                    "How do I change service prices?"
                },
                "PaymentPage" => new List<string>
                {
                    "How do I process a cash payment?",
                    "How do I handle credit card payments?",
                    "How do I use gift cards?"
                },
                "AppointmentPage" => new List<string>
                {
                    "How do I schedule an appointment?",
                    "How do I edit an appointment?",
                    "How do I view staff schedules?"
                },
                _ => new List<string>
                {
                    "How do I navigate the system?",
                    "Where can I find help?",
                    "How do I log out?"
                }
            };
        }

        /// <summary>
        /// Text is the short label and Value the full question; Category repeats the name
        /// DetermineCategory returns. The role parameter is not read, and only "vi" switches
        /// language. The sibling methods below follow the same pattern.
        /// </summary>
        private List<QuickReply> GetSalesQuickReplies(UserRole userRole, string language = "en")
        {
            if (language == "vi")
            {
                return new List<QuickReply>
                {
                    new QuickReply { Text = "Tạo Đơn Hàng Mới", Value = "Làm thế nào để tạo đơn hàng dịch vụ mới?", Icon = "add_shopping_cart", Category = "Sales" },
                    new QuickReply { Text = "Thêm Dịch Vụ", Value = "Làm thế nào để thêm dịch vụ vào đơn hàng hiện tại?", Icon = "add", Category = "Sales" },
                    new QuickReply { Text = "Thông Tin Khách Hàng", Value = "Làm thế nào để thêm thông tin khách hàng vào đơn hàng?", Icon = "person", Category = "Sales" }
                };
            }

            return new List<QuickReply>
            {
                new QuickReply { Text = "Create New Order", Value = "How do I create a new service order?", Icon = "add_shopping_cart", Category = "Sales" },
                new QuickReply { Text = "Add Services", Value = "How do I add services to an existing order?", Icon = "add", Category = "Sales" },
                new QuickReply { Text = "Customer Info", Value = "How do I add customer information to an order?", Icon = "person", Category = "Sales" }
            };
        }

        private List<QuickReply> GetPaymentQuickReplies(UserRole userRole, string language = "en")
        {
            if (language == "vi")
            {
                return new List<QuickReply>
                {
                    new QuickReply { Text = "Thanh Toán Tiền Mặt", Value = "Làm thế nào để xử lý thanh toán tiền mặt?", Icon = "payments", Category = "Payments" },
                    new QuickReply { Text = "Thẻ Tín Dụng", Value = "Làm thế nào để xử lý thanh toán bằng thẻ tín dụng?", Icon = "credit_card", Category = "Payments" },
                    new QuickReply { Text = "Thẻ Quà Tặng", Value = "Làm thế nào để sử dụng thẻ quà tặng để thanh toán?", Icon = "card_giftcard", Category = "Payments" }
                };
            }

            return new List<QuickReply>
            {
                new QuickReply { Text = "Cash Payment", Value = "How do I process a cash payment?", Icon = "payments", Category = "Payments" },
                new QuickReply { Text = "Credit Card", Value = "How do I process a credit card payment?", Icon = "credit_card", Category = "Payments" },
                new QuickReply { Text = "Gift Card", Value = "How do I use a gift card for payment?", Icon = "card_giftcard", Category = "Payments" }
            };
        }

        private List<QuickReply> GetAppointmentQuickReplies(UserRole userRole, string language = "en")
        {
            if (language == "vi")
            {
                return new List<QuickReply>
                {
                    new QuickReply { Text = "Đặt Lịch Hẹn", Value = "Làm thế nào để đặt lịch hẹn mới?", Icon = "event", Category = "Appointments" },
                    new QuickReply { Text = "Chỉnh Sửa Lịch Hẹn", Value = "Làm thế nào để chỉnh sửa lịch hẹn hiện tại?", Icon = "edit", Category = "Appointments" },
                    new QuickReply { Text = "Tối Ư u Hóa AI", Value = "Làm thế nào để sử dụng tối Ư u hóa lịch hẹn bằng AI?", Icon = "auto_awesome", Category = "Appointments" }
                };
            }

            return new List<QuickReply>
            {
                new QuickReply { Text = "Schedule Appointment", Value = "How do I schedule a new appointment?", Icon = "event", Category = "Appointments" },
                new QuickReply { Text = "Edit Appointment", Value = "How do I edit an existing appointment?", Icon = "edit", Category = "Appointments" },
                new QuickReply { Text = "AI Optimization", Value = "How do I use AI appointment optimization?", Icon = "auto_awesome", Category = "Appointments" }
            };
        }

        private List<QuickReply> GetCustomerQuickReplies(UserRole userRole, string language = "en")
        {
            if (language == "vi")
            {
                return new List<QuickReply>
                {
                    new QuickReply { Text = "Tìm Khách Hàng", Value = "Làm thế nào để tìm kiếm khách hàng?", Icon = "search", Category = "Customers" },
                    new QuickReply { Text = "Điểm Thưởng", Value = "Điểm thưởng hoạt động như thế nào?", Icon = "stars", Category = "Customers" },
                    new QuickReply { Text = "Danh Sách Chờ", Value = "Làm thế nào để quản lý danh sách chờ khách hàng?", Icon = "queue", Category = "Customers" }
                };
            }

            return new List<QuickReply>
            {
                new QuickReply { Text = "Find Customer", Value = "How do I search for a customer?", Icon = "search", Category = "Customers" },
                new QuickReply { Text = "Reward Points", Value = "How do reward points work?", Icon = "stars", Category = "Customers" },
                new QuickReply { Text = "Customer Waitlist", Value = "How do I manage the customer waitlist?", Icon = "queue", Category = "Customers" }
            };
        }

        private List<QuickReply> GetReportQuickReplies(UserRole userRole, string language = "en")
        {
            if (language == "vi")
            {
                return new List<QuickReply>
                {
                    new QuickReply { Text = "Báo Cáo Bán Hàng", Value = "Làm thế nào để xem báo cáo bán hàng?", Icon = "assessment", Category = "Reports" },
                    new QuickReply { Text = "Hiệu Suất Nhân Viên", Value = "Làm thế nào để kiểm tra hiệu suất nhân viên?", Icon = "people", Category = "Reports" },
                    new QuickReply { Text = "Phân Tích AI", Value = "Làm thế nào để sử dụng phân tích bán hàng AI?", Icon = "analytics", Category = "Reports" }
                };
            }

            return new List<QuickReply>
            {
                new QuickReply { Text = "Sales Report", Value = "How do I view sales reports?", Icon = "assessment", Category = "Reports" },
                new QuickReply { Text = "Staff Performance", Value = "How do I check staff performance?", Icon = "people", Category = "Reports" },
                new QuickReply { Text = "AI Analytics", Value = "How do I use AI sales analytics?", Icon = "analytics", Category = "Reports" }
            };
        }

        /// <summary>
        /// The general set also carries replies whose Value embeds the support contact, portal and
        /// review-site addresses.
        /// </summary>
        private List<QuickReply> GetGeneralQuickReplies(UserRole userRole, string language = "en")
        {
            if (language == "vi")
            {
                return new List<QuickReply>
                {
                    new QuickReply { Text = "Bắt Đầu", Value = "Làm thế nào để bắt đầu với hệ thống?", Icon = "help", Category = "General" },
                    new QuickReply { Text = "Trợ Giúp Điều Hướng", Value = "Làm thế nào để điều hướng trong hệ thống?", Icon = "explore", Category = "General" },
                    new QuickReply { Text = "Hỗ Trợ Con Người", Value = "Làm thế nào để liên hệ hỗ trợ con người tại support@pos-vendor.example?", Icon = "support_agent", Category = "General" },
                    new QuickReply { Text = "Cổng Cài Đặt", Value = "Làm thế nào để truy cập cài đặt tại https://portal.pos-vendor.example?", Icon = "settings", Category = "General" },
                    new QuickReply { Text = "Đánh Giá Khách Hàng", Value = "Làm thế nào để thiết lập đánh giá khách hàng tại https://reviews.pos-vendor.example?", Icon = "star", Category = "General" }
                };
            }

            return new List<QuickReply>
            {
                new QuickReply { Text = "Getting Started", Value = "How do I get started with the system?", Icon = "help", Category = "General" },
                new QuickReply { Text = "Navigation Help", Value = "How do I navigate the system?", Icon = "explore", Category = "General" },
                new QuickReply { Text = "Human Support", Value = "How do I contact human support at support@pos-vendor.example?", Icon = "support_agent", Category = "General" },
                new QuickReply { Text = "Settings Portal", Value = "How do I access settings at https://portal.pos-vendor.example?", Icon = "settings", Category = "General" },
                new QuickReply { Text = "Customer Reviews", Value = "How do I set up customer reviews at https://reviews.pos-vendor.example?", Icon = "star", Category = "General" }
            };
        }

        /// <summary>
        /// Two staff modules of 30 and 45 minutes with fixed Ids, so repeated calls return equal
        /// Ids.
        /// </summary>
        private List<TrainingModule> GetStaffTrainingModules()
        {
            return new List<TrainingModule>
            {
                new TrainingModule
                {
                    Id = "staff-basic-operations",
                    Title = "Basic POS Operations",
                    Description = "Learn the fundamentals of using the salon POS system",
                    RequiredRole = UserRole.Staff,
                    Duration = TimeSpan.FromMinutes(30)
                },
                new TrainingModule
                {
                    Id = "staff-customer-service",
                    Title = "Customer Service & Payments",
                    Description = "Master customer interactions and payment processing",
                    RequiredRole = UserRole.Staff,
                    Duration = TimeSpan.FromMinutes(45)
                }
            };
        }

        /// <summary>
        /// Two manager modules of 60 and 45 minutes; managers and above also receive the staff set.
        /// </summary>
        private List<TrainingModule> GetManagerTrainingModules()
        {
            return new List<TrainingModule>
            {
                new TrainingModule
                {
                    Id = "manager-reporting",
                    Title = "Reports & Analytics",
                    Description = "Learn to generate and interpret business reports",
                    RequiredRole = UserRole.Manager,
                    Duration = TimeSpan.FromMinutes(60)
                },
                new TrainingModule
                {
                    Id = "manager-staff-management",
                    Title = "Staff Management",
                    Description = "Manage staff schedules and performance",
                    RequiredRole = UserRole.Manager,
                    Duration = TimeSpan.FromMinutes(45)
                }
            };
        }

        /// <summary>
        /// One 90-minute module, returned only for the Owner and Admin roles.
        /// </summary>
        private List<TrainingModule> GetAdminTrainingModules()
        {
            return new List<TrainingModule>
            {
                new TrainingModule
                {
                    Id = "admin-system-configuration",
                    Title = "System Configuration",
                    Description = "Configure system settings and integrations",
                    RequiredRole = UserRole.Admin,
                    Duration = TimeSpan.FromMinutes(90)
                }
            };
        }

        private List<TrainingStep> ParseTrainingStepsFromAI(string aiResponse, string taskName)
        {
            return GetFallbackWorkflowSteps(taskName);
        }

        /// <summary>
        /// Returns a single step with the fixed Id "step-1", with the task name interpolated into
        /// its instruction.
        /// </summary>
        private List<TrainingStep> GetFallbackWorkflowSteps(string taskName)
        {
            return new List<TrainingStep>
            {
                new TrainingStep
                {
                    Id = "step-1",
                    Title = "Start Task",
                    Instruction = $"Begin the {taskName} process",
                    ExpectedAction = "Navigate to appropriate page"
                }
            };
        }

        private TrainingModule ParseTrainingModuleFromAI(string aiResponse, string topic, UserRole targetRole)
        {
            return CreateFallbackTrainingModule(topic, targetRole);
        }

        /// <summary>
        /// Uses a new Guid on each call, so two calls with the same topic produce modules with
        /// different Ids.
        /// </summary>
        private TrainingModule CreateFallbackTrainingModule(string topic, UserRole targetRole)
        {
            return new TrainingModule
            {
                Id = Guid.NewGuid().ToString(),
                Title = topic,
                Description = $"Training module for {topic}",
                RequiredRole = targetRole,
                Duration = TimeSpan.FromMinutes(30)
            };
        }

        private List<ProactiveHelpSuggestion> AnalyzeRecentActions(UserContext context)
        {
            return new List<ProactiveHelpSuggestion>();
        }

        /// <summary>
        /// The page's common questions offered as tips; tapping one asks it.
        /// </summary>
        private List<ProactiveHelpSuggestion> GetPageSpecificSuggestions(string currentPage, UserRole role)
        {
            // Always uses the English question list, whatever language the user has. Each tip gets
            // Priority "Medium", the caller's role as TargetRole and an expiry one hour after
            // creation, so every page yields three tips.
            return GetCommonQuestionsForPage(currentPage)
                .Select(question => new ProactiveHelpSuggestion { Title = question, Message = question, Priority = "Medium", TargetRole = role, ExpiresAt = DateTime.Now.AddHours(1) })
                .ToList();
        }

        private string DetermineTrend(string category, DateTime startDate, DateTime endDate)
        {
            return "Stable";
        }

        private string NormalizeQuery(string query)
        {
            return query.ToLower().Trim();
        }

        private List<SupportAction> GetRoleBasedRecommendations(UserRole role)
        {
            return new List<SupportAction>();
        }

        private List<SupportAction> GetPageSpecificRecommendations(string currentPage)
        {
            return new List<SupportAction>();
        }

        private List<SupportAction> GetActivityBasedRecommendations(List<string> recentActions)
        {
            return new List<SupportAction>();
        }

        #endregion
    }
}
