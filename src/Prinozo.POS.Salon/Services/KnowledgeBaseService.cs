/*
 * Keeps an in-memory help knowledge base for the salon POS. It fills that base from a markdown
 * manual and a Q/A FAQ file next to the executable, or from a built-in set of articles if those
 * files are missing or fail to load. Keyword search, category, page, popularity, recency and
 * similarity queries all read the shared `_articles` list. Access counts and per-page help live in
 * two dictionaries beside it, and `RefreshKnowledgeBaseAsync` clears all three before reloading.
 * Each public method except the constructor catches its own exceptions, logs them, and returns an
 * empty list, false, null or an empty string where a value is expected.
 */
using Prinozo.POS.Salon.Models;
using Microsoft.Extensions.Logging;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Comprehensive knowledge base service for handling POS training data
/// </summary>
public class KnowledgeBaseService : IKnowledgeBaseService
{
    private readonly ILogger<KnowledgeBaseService> _logger;
    /// <summary>
    /// Articles in load or insertion order. LINQ ordering is stable, so this order breaks ties in
    /// relevance, access-count and date sorts.
    /// </summary>
    private readonly List<KnowledgeArticle> _articles = new();
    /// <summary>
    /// Per-page help keyed by route name. Vietnamese copies use the same route plus a "_vi" suffix,
    /// and keys match case-sensitively.
    /// </summary>
    private readonly Dictionary<string, ContextualHelp> _contextualHelp = new();
    /// <summary>
    /// Access counts keyed by article Id. An entry is created on first access and is not tied to an
    /// article that still exists. Only `RefreshKnowledgeBaseAsync` clears these counts.
    /// </summary>
    private readonly Dictionary<string, int> _articleAccessCount = new();

    public KnowledgeBaseService(ILogger<KnowledgeBaseService> logger)
    {
        _logger = logger;
        // Loaded once, when the app first needs the knowledge base (the service is a singleton).
        _ = InitializeKnowledgeBaseAsync();
    }

    /// <summary>
    /// Initialize the knowledge base with comprehensive POS training data
    /// </summary>
    public async Task<bool> InitializeKnowledgeBaseAsync()
    {
        try
        {
            _logger.LogInformation("Initializing knowledge base...");

            // Load user manual
            var userManualPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PRINOZO_SALON_USER_MANUAL.md");
            // Both files are looked up beside the executable. A missing file is not scheduled for
            // loading, so no warning for it is logged from this method.
            var faqPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PRINOZO_AI_TRAINING_FAQ.md");

            var loadTasks = new List<Task<bool>>();
            // Marks where this call's articles begin, so a failed load can roll back only what
            // this call added. Articles already present before the call stay.
            var initialArticleCount = _articles.Count;

            if (File.Exists(userManualPath))
            {
                loadTasks.Add(LoadUserManualAsync(userManualPath));
            }

            if (File.Exists(faqPath))
            {
                loadTasks.Add(LoadFAQDatabaseAsync(faqPath));
            }

            // Initialization is "all or nothing". If either file fails to load, or neither exists,
            // the built-in articles are added. Any articles already parsed from the successful
            // file are removed first, and contextual help is set up in either case.
            if (loadTasks.Any())
            {
                // Waits for whichever loads were started. The result array holds one flag per file
                // that was found.
                var results = await Task.WhenAll(loadTasks);
                // Every started load must report true. For example, if the manual loads but the
                // FAQ read throws, the FAQ loader returns false and the fallback path below runs.
                if (results.All(r => r))
                {
                    // Initialize contextual help for all pages
                    await InitializeContextualHelpAsync();
                    
                    _logger.LogInformation("Knowledge base initialized with {Count} articles", _articles.Count);
                    return true;
                }
            }

            // Fallback to basic knowledge base if files not found
            _articles.RemoveRange(initialArticleCount, _articles.Count - initialArticleCount);
            // The basic articles carry fixed Ids, so running this again without clearing first
            // appends a second copy with the same Ids.
            await InitializeBasicKnowledgeAsync();
            await InitializeContextualHelpAsync();
            _logger.LogInformation("Knowledge base initialized with basic content");
            // The fallback also reports true, so true does not mean the files were read. Only an
            // exception gives false.
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error initializing knowledge base");
            return false;
        }
    }

    /// <summary>
    /// Load user manual content
    /// </summary>
    public async Task<bool> LoadUserManualAsync(string filePath)
    {
        try
        {
            // A caller other than `InitializeKnowledgeBaseAsync` can pass any path. A missing file
            // gives false and a warning instead of an exception.
            if (!File.Exists(filePath))
            {
                _logger.LogWarning("User manual file not found: {FilePath}", filePath);
                return false;
            }

            var content = await File.ReadAllTextAsync(filePath);
            // Produces one article per markdown header. Text before the first header belongs to no
            // section and is not kept.
            var sections = ParseMarkdownSections(content);

            foreach (var section in sections)
            {
                // Ids are fresh GUIDs on each load, so loading the same file twice yields
                // duplicate articles with different Ids.
                var article = new KnowledgeArticle
                {
                    Id = Guid.NewGuid().ToString(),
                    Title = section.Title,
                    Content = section.Content,
                    Summary = GenerateSummary(section.Content),
                    Category = DetermineCategory(section.Title),
                    Tags = ExtractTags(section.Content),
                    LastUpdated = DateTime.Now,
                    Relevance = 1.0f
                };

                _articles.Add(article);
            }

            _logger.LogInformation("Loaded {Count} sections from user manual", sections.Count);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading user manual from {FilePath}", filePath);
            return false;
        }
    }

    /// <summary>
    /// Load FAQ database content
    /// </summary>
    public async Task<bool> LoadFAQDatabaseAsync(string filePath)
    {
        try
        {
            if (!File.Exists(filePath))
            {
                _logger.LogWarning("FAQ database file not found: {FilePath}", filePath);
                return false;
            }

            var content = await File.ReadAllTextAsync(filePath);
            // The parser gives every entry the category "General", so all FAQ articles fall under
            // that category.
            var faqEntries = ParseFAQContent(content);

            foreach (var entry in faqEntries)
            {
                var article = new KnowledgeArticle
                {
                    Id = Guid.NewGuid().ToString(),
                    Title = entry.Question,
                    Content = entry.Answer,
                    Summary = GenerateSummary(entry.Answer),
                    Category = entry.Category,
                    Tags = ExtractTags(entry.Question + " " + entry.Answer),
                    LastUpdated = DateTime.Now,
                    Relevance = 1.0f
                };

                _articles.Add(article);
            }

            _logger.LogInformation("Loaded {Count} FAQ entries", faqEntries.Count);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading FAQ database from {FilePath}", filePath);
            return false;
        }
    }

    /// <summary>
    /// Search knowledge base for relevant articles
    /// </summary>
    public async Task<List<KnowledgeArticle>> SearchAsync(string query, UserContext context, int maxResults = 10)
    {
        try
        {
            // A null or whitespace-only query returns an empty list without scoring any article.
            if (string.IsNullOrWhiteSpace(query))
            {
                return new List<KnowledgeArticle>();
            }

            // Terms are lowercased and split on spaces only, so punctuation stays attached to a
            // term. For example, "Cash  Payment" gives ["cash", "payment"].
            var searchTerms = query.ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var results = new List<(KnowledgeArticle article, float score)>();

            foreach (var article in _articles)
            {
                var score = CalculateRelevanceScore(article, searchTerms, context);
                // Scores are averaged per term, so long queries need more hits. A ten-term query
                // with one body match scores 1/10 = 0.1, which does not exceed the threshold and
                // is dropped.
                if (score > 0.1f) // Minimum relevance threshold
                {
                    results.Add((article, score));
                }
            }

            // Sort by relevance score and take top results
            var sortedResults = results
                .OrderByDescending(r => r.score)
                .Take(maxResults)
                .Select(r => r.article)
                .ToList();

            _logger.LogDebug("Found {ResultCount} articles for query: {Query}", sortedResults.Count, query);
            // All the work above runs synchronously. `Task.FromResult` only wraps the finished
            // list.
            return await Task.FromResult(sortedResults);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error searching knowledge base for query: {Query}", query);
            return new List<KnowledgeArticle>();
        }
    }

    /// <summary>
    /// Get articles by category
    /// </summary>
    public async Task<List<KnowledgeArticle>> GetArticlesByCategoryAsync(string category, UserRole userRole)
    {
        try
        {
            // The category match ignores case, so "sales" finds articles filed under "Sales". The
            // role filter currently lets every article through.
            var results = _articles
                .Where(a => string.Equals(a.Category, category, StringComparison.OrdinalIgnoreCase))
                .Where(a => IsArticleAccessibleToRole(a, userRole))
                .OrderByDescending(a => a.Relevance)
                .ToList();

            return await Task.FromResult(results);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting articles by category: {Category}", category);
            return new List<KnowledgeArticle>();
        }
    }

    /// <summary>
    /// Get contextual articles for specific page
    /// </summary>
    public async Task<List<KnowledgeArticle>> GetContextualArticlesAsync(string pageRoute, string functionName)
    {
        try
        {
            var contextualArticles = new List<KnowledgeArticle>();
            
            // Extract keywords from page route and function name
            var pageKeywords = ExtractPageKeywords(pageRoute);
            
            foreach (var article in _articles)
            {
                if (IsArticleRelevantToPage(article, pageKeywords, functionName))
                {
                    contextualArticles.Add(article);
                }
            }

            // Keeps the five highest by Relevance. Articles with equal Relevance stay in list
            // order.
            return await Task.FromResult(contextualArticles.OrderByDescending(a => a.Relevance).Take(5).ToList());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting contextual articles for page: {PageRoute}", pageRoute);
            return new List<KnowledgeArticle>();
        }
    }

    /// <summary>
    /// Add new article to knowledge base
    /// </summary>
    public async Task<bool> AddArticleAsync(KnowledgeArticle article)
    {
        try
        {
            // A caller-supplied Id is kept even if another article already uses it. Id lookups use
            // `FirstOrDefault` and then find only the earlier article.
            article.Id = string.IsNullOrEmpty(article.Id) ? Guid.NewGuid().ToString() : article.Id;
            // The new timestamp puts the article at the front of
            // `GetRecentlyUpdatedArticlesAsync`.
            article.LastUpdated = DateTime.Now;
            
            // The list holds the caller's object itself, so changes the caller later makes to it
            // show up here too.
            _articles.Add(article);
            _logger.LogInformation("Added new knowledge article: {Title}", article.Title);
            
            return await Task.FromResult(true);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding knowledge article");
            return false;
        }
    }

    /// <summary>
    /// Update existing article
    /// </summary>
    public async Task<bool> UpdateArticleAsync(string articleId, KnowledgeArticle updatedArticle)
    {
        try
        {
            var existingArticle = _articles.FirstOrDefault(a => a.Id == articleId);
            if (existingArticle != null)
            {
                // Copies fields onto the stored object. Id and Relevance keep their existing
                // values.
                existingArticle.Title = updatedArticle.Title;
                existingArticle.Content = updatedArticle.Content;
                existingArticle.Summary = updatedArticle.Summary;
                existingArticle.Category = updatedArticle.Category;
                existingArticle.Tags = updatedArticle.Tags;
                existingArticle.LastUpdated = DateTime.Now;

                _logger.LogInformation("Updated knowledge article: {ArticleId}", articleId);
                return await Task.FromResult(true);
            }

            // An unknown Id returns false without logging.
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating knowledge article: {ArticleId}", articleId);
            return false;
        }
    }

    /// <summary>
    /// Get most popular articles
    /// </summary>
    public async Task<List<KnowledgeArticle>> GetPopularArticlesAsync(UserRole userRole, int count = 10)
    {
        try
        {
            // Never-accessed articles count as 0. With no recorded access at all, the result is
            // simply the first `count` articles in list order.
            var popularArticles = _articles
                .Where(a => IsArticleAccessibleToRole(a, userRole))
                .OrderByDescending(a => _articleAccessCount.GetValueOrDefault(a.Id, 0))
                .Take(count)
                .ToList();

            return await Task.FromResult(popularArticles);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting popular articles");
            return new List<KnowledgeArticle>();
        }
    }

    /// <summary>
    /// Get recently updated articles
    /// </summary>
    public async Task<List<KnowledgeArticle>> GetRecentlyUpdatedArticlesAsync(int count = 10)
    {
        try
        {
            // Adding and updating both stamp the current time, so recent edits sort first.
            var recentArticles = _articles
                .OrderByDescending(a => a.LastUpdated)
                .Take(count)
                .ToList();

            return await Task.FromResult(recentArticles);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting recently updated articles");
            return new List<KnowledgeArticle>();
        }
    }

    /// <summary>
    /// Find related articles based on content similarity
    /// </summary>
    public async Task<List<KnowledgeArticle>> FindRelatedArticlesAsync(string articleId, int maxResults = 5)
    {
        try
        {
            var sourceArticle = _articles.FirstOrDefault(a => a.Id == articleId);
            // An unknown Id gives an empty list.
            if (sourceArticle == null)
            {
                return new List<KnowledgeArticle>();
            }

            var relatedResults = new List<(KnowledgeArticle article, float score)>();

            // Excludes the source article, and also any other article sharing its Id.
            foreach (var article in _articles.Where(a => a.Id != articleId))
            {
                var similarity = CalculateSimilarity(sourceArticle, article);
                // Worked example: same category (0.5) plus 2 shared tags out of a larger list of
                // 10 (2/10 × 0.5 = 0.1) gives 0.6. With different categories, 4 of 10 shared tags
                // gives exactly 0.2, which is dropped; 5 of 10 gives 0.25, which is kept.
                if (similarity > 0.2f)
                {
                    relatedResults.Add((article, similarity));
                }
            }

            var relatedArticles = relatedResults
                .OrderByDescending(r => r.score)
                .Take(maxResults)
                .Select(r => r.article)
                .ToList();

            return await Task.FromResult(relatedArticles);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error finding related articles for: {ArticleId}", articleId);
            return new List<KnowledgeArticle>();
        }
    }

    /// <summary>
    /// Get knowledge base categories
    /// </summary>
    public async Task<List<string>> GetCategoriesAsync()
    {
        try
        {
            // `Distinct` compares case-sensitively, so "Sales" and "sales" are listed twice,
            // although `GetArticlesByCategoryAsync` treats them as one category.
            var categories = _articles
                .Select(a => a.Category)
                .Distinct()
                .OrderBy(c => c)
                .ToList();

            return await Task.FromResult(categories);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting categories");
            return new List<string>();
        }
    }

    /// <summary>
    /// Get knowledge base statistics
    /// </summary>
    public async Task<KnowledgeBaseStats> GetStatisticsAsync()
    {
        try
        {
            // With no articles, LastUpdated falls back to now and both lists are empty.
            // PopularityScore is the average Relevance in a category, and AccessCount is the sum
            // of its articles' counts.
            var stats = new KnowledgeBaseStats
            {
                TotalArticles = _articles.Count,
                TotalCategories = _articles.Select(a => a.Category).Distinct().Count(),
                LastUpdated = _articles.Any() ? _articles.Max(a => a.LastUpdated) : DateTime.Now,
                CategoryStats = _articles
                    .GroupBy(a => a.Category)
                    .Select(g => new CategoryStats
                    {
                        Category = g.Key,
                        ArticleCount = g.Count(),
                        AccessCount = g.Sum(a => _articleAccessCount.GetValueOrDefault(a.Id, 0)),
                        PopularityScore = g.Average(a => a.Relevance)
                    })
                    .ToList(),
                MostAccessedArticles = _articles
                    .OrderByDescending(a => _articleAccessCount.GetValueOrDefault(a.Id, 0))
                    .Take(10)
                    .Select(a => new ArticleStats
                    {
                        ArticleId = a.Id,
                        Title = a.Title,
                        AccessCount = _articleAccessCount.GetValueOrDefault(a.Id, 0)
                    })
                    .ToList()
            };

            return await Task.FromResult(stats);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting knowledge base statistics");
            return new KnowledgeBaseStats();
        }
    }

    /// <summary>
    /// Refresh knowledge base from source files
    /// </summary>
    public async Task<bool> RefreshKnowledgeBaseAsync()
    {
        try
        {
            // All three stores are emptied, access counts included, before reloading. If the
            // reload falls back, only the basic articles remain.
            _articles.Clear();
            _contextualHelp.Clear();
            _articleAccessCount.Clear();
            
            return await InitializeKnowledgeBaseAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error refreshing knowledge base");
            return false;
        }
    }

    /// <summary>
    /// Export knowledge base content
    /// </summary>
    public async Task<string> ExportKnowledgeBaseAsync(string format = "json")
    {
        try
        {
            // Only "json" is accepted, in any letter case. Any other format throws inside the try
            // and ends as an empty string, as a serialization error would.
            if (format.ToLower() == "json")
            {
                var exportData = new
                {
                    Articles = _articles,
                    ContextualHelp = _contextualHelp,
                    AccessStats = _articleAccessCount,
                    ExportedAt = DateTime.Now
                };

                // The export includes the contextual help dictionary and the raw access counts
                // keyed by article Id.
                return Newtonsoft.Json.JsonConvert.SerializeObject(exportData, Newtonsoft.Json.Formatting.Indented);
            }

            throw new NotSupportedException($"Export format '{format}' is not supported");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error exporting knowledge base in format: {Format}", format);
            return string.Empty;
        }
    }

    /// <summary>
    /// Record article access for analytics
    /// </summary>
    public async Task RecordArticleAccessAsync(string articleId, UserContext context)
    {
        try
        {
            // The first access stores 1 and later ones add 1. The Id is not checked against
            // `_articles`.
            if (_articleAccessCount.ContainsKey(articleId))
            {
                _articleAccessCount[articleId]++;
            }
            else
            {
                _articleAccessCount[articleId] = 1;
            }

            // The context is used only for this log line.
            _logger.LogDebug("Article access recorded: {ArticleId} by user {UserName}", articleId, context.UserName);
            await Task.CompletedTask;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error recording article access: {ArticleId}", articleId);
        }
    }

    /// <summary>
    /// Get contextual help configuration for a page
    /// </summary>
    public async Task<ContextualHelp?> GetContextualHelpConfigAsync(string pageRoute)
    {
        try
        {
            // Looks up the exact, case-sensitive route and ignores language, so it returns the
            // English entry. An unknown route gives null.
            var help = _contextualHelp.GetValueOrDefault(pageRoute);
            return await Task.FromResult(help);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting contextual help config for page: {PageRoute}", pageRoute);
            return null;
        }
    }

    /// <summary>
    /// Get contextual help configuration for a page and language
    /// </summary>
    public async Task<ContextualHelp?> GetContextualHelpConfigAsync(string pageRoute, string language)
    {
        try
        {
            // Try to get language-specific help first
            var languageSpecificRoute = language == "vi" ? pageRoute + "_vi" : pageRoute;
            // Only an exact "vi" picks the Vietnamese key. For example, ("PaymentPage", "vi")
            // reads "PaymentPage_vi", while "en" or "VI" reads "PaymentPage". A route missing in
            // both forms gives null.
            var help = _contextualHelp.GetValueOrDefault(languageSpecificRoute) ?? 
                      _contextualHelp.GetValueOrDefault(pageRoute);
            
            return await Task.FromResult(help);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting contextual help config for page: {PageRoute}, language: {Language}", pageRoute, language);
            return null;
        }
    }

    // Private helper methods
    private async Task InitializeContextualHelpAsync()
    {
        // Initialize contextual help for all major pages (English)
        _contextualHelp["OrderPage"] = new ContextualHelp
        {
            PageRoute = "OrderPage",
            FunctionName = "Sales Orders",
            WelcomeMessage = "Welcome to Sales Orders! Create and manage service orders here.",
            CommonQuestions = new List<string>
            {
                "How do I create a new order?",
                "How do I add services to an order?",
                "How do I change service prices?",
                "How do I add customer information?"
            },
            MinimumRole = UserRole.Staff
        };

        // Entries are assigned by key, so calling this again replaces existing entries rather than
        // adding duplicates.
        _contextualHelp["PaymentPage"] = new ContextualHelp
        {
            PageRoute = "PaymentPage",
            FunctionName = "Payment Processing",
            WelcomeMessage = "Process payments using various methods including cash, credit card, and gift cards.",
            CommonQuestions = new List<string>
            {
                "How do I process a cash payment?",
                "How do I handle credit card payments?",
                "How do I use gift cards for payment?",
                "How do I process split payments?"
            },
            MinimumRole = UserRole.Staff
        };

        _contextualHelp["AppointmentPage"] = new ContextualHelp
        {
            PageRoute = "AppointmentPage",
            FunctionName = "Appointment Management",
            WelcomeMessage = "Manage appointments with calendar views and AI optimization.",
            CommonQuestions = new List<string>
            {
                "How do I schedule a new appointment?",
                "How do I edit an existing appointment?",
                "How do I use AI appointment optimization?",
                "How do I view staff schedules?"
            },
            MinimumRole = UserRole.Staff
        };

        _contextualHelp["CustomerListPage"] = new ContextualHelp
        {
            PageRoute = "CustomerListPage",
            FunctionName = "Customer Management",
            WelcomeMessage = "Manage customer information, loyalty points, and visit history.",
            CommonQuestions = new List<string>
            {
                "How do I search for a customer?",
                "How do reward points work?",
                "How do I update customer information?",
                "How do I view customer history?"
            },
            MinimumRole = UserRole.Staff
        };

        // Settings needs the Manager role in both languages; every other page is set to Staff.
        _contextualHelp["Settings"] = new ContextualHelp
        {
            PageRoute = "Settings",
            FunctionName = "Settings & Configuration",
            WelcomeMessage = "⚠️ Settings are not available in the Salon POS app. Please use the web portal at https://portal.example for all configurations.",
            CommonQuestions = new List<string>
            {
                "Where can I change settings?",
                "How do I configure payment terminals?",
                "How do I set up printers?",
                "How do I configure SMS reminders?",
                "Where is the settings menu?",
                "How do I contact human support?",
                "How do I set up customer reviews?"
            },
            MinimumRole = UserRole.Manager
        };

        _contextualHelp["Support"] = new ContextualHelp
        {
            PageRoute = "Support",
            FunctionName = "Support & Services",
            WelcomeMessage = "Get help and access additional PRINOZO services.",
            CommonQuestions = new List<string>
            {
                "How do I contact human support?",
                "Where can I manage settings?",
                "How do I set up customer reviews?",
                "How do I get technical assistance?",
                "Where is the business owner portal?"
            },
            MinimumRole = UserRole.Staff
        };

        _contextualHelp["General"] = new ContextualHelp
        {
            PageRoute = "General",
            FunctionName = "General Help",
            WelcomeMessage = "Welcome to PRINOZO Salon POS! I can help you with orders, payments, appointments, and more.",
            CommonQuestions = new List<string>
            {
                "How do I create an order?",
                "How do I process payments?",
                "Where are the settings?",
                "How do I schedule appointments?",
                "How do I print receipts?"
            },
            MinimumRole = UserRole.Staff
        };

        // Initialize Vietnamese contextual help
        _contextualHelp["OrderPage_vi"] = new ContextualHelp
        {
            PageRoute = "OrderPage",
            FunctionName = "Đơn hàng Bán lẻ",
            WelcomeMessage = "Chào mừng đến với Đơn hàng Bán lẻ! Tạo và quản lý đơn hàng dịch vụ tại đây.",
            CommonQuestions = new List<string>
            {
                "Làm thế nào để tạo đơn hàng mới?",
                "Làm thế nào để thêm dịch vụ vào đơn hàng?",
                "Làm thế nào để thay đổi giá dịch vụ?",
                "Làm thế nào để thêm thông tin khách hàng?"
            },
            MinimumRole = UserRole.Staff
        };

        // Like OrderPage_vi above, each Vietnamese entry is stored under its route plus "_vi", but
        // its PageRoute has no suffix. Callers therefore get the same route back whichever
        // language is served.
        _contextualHelp["PaymentPage_vi"] = new ContextualHelp
        {
            PageRoute = "PaymentPage",
            FunctionName = "Xử lý Thanh toán",
            WelcomeMessage = "Xử lý thanh toán bằng nhiều phương thức khác nhau bao gồm tiền mặt, thẻ tín dụng và thẻ quà tặng.",
            CommonQuestions = new List<string>
            {
                "Làm thế nào để xử lý thanh toán bằng tiền mặt?",
                "Làm thế nào để xử lý thanh toán bằng thẻ tín dụng?",
                "Làm thế nào để sử dụng thẻ quà tặng để thanh toán?",
                "Làm thế nào để xử lý thanh toán tách?"
            },
            MinimumRole = UserRole.Staff
        };

        _contextualHelp["AppointmentPage_vi"] = new ContextualHelp
        {
            PageRoute = "AppointmentPage",
            FunctionName = "Quản lý Cuộc hẹn",
            WelcomeMessage = "Quản lý cuộc hẹn với chế độ xem lịch và tối ưu hóa AI.",
            CommonQuestions = new List<string>
            {
                "Làm thế nào để lên lịch cuộc hẹn mới?",
                "Làm thế nào để chỉnh sửa cuộc hẹn hiện có?",
                "Làm thế nào để sử dụng tối ưu hóa cuộc hẹn AI?",
                "Làm thế nào để xem lịch trình nhân viên?"
            },
            MinimumRole = UserRole.Staff
        };

        _contextualHelp["CustomerListPage_vi"] = new ContextualHelp
        {
            PageRoute = "CustomerListPage",
            FunctionName = "Quản lý Khách hàng",
            WelcomeMessage = "Quản lý thông tin khách hàng, điểm thành viên và lịch sử ghé thăm.",
            CommonQuestions = new List<string>
            {
                "Làm thế nào để tìm kiếm khách hàng?",
                "Điểm thưởng hoạt động như thế nào?",
                "Làm thế nào để cập nhật thông tin khách hàng?",
                "Làm thế nào để xem lịch sử khách hàng?"
            },
            MinimumRole = UserRole.Staff
        };

        _contextualHelp["Settings_vi"] = new ContextualHelp
        {
            PageRoute = "Settings",
            FunctionName = "Cài đặt & Cấu hình",
            WelcomeMessage = "⚠️ Cài đặt không có sẵn trong ứng dụng Salon POS. Vui lòng sử dụng web portal tại https://portal.example cho tất cả cấu hình.",
            CommonQuestions = new List<string>
            {
                "Tôi có thể thay đổi cài đặt ở đâu?",
                "Làm thế nào để cấu hình terminal thanh toán?",
                "Làm thế nào để thiết lập máy in?",
                "Làm thế nào để cấu hình nhắc nhở SMS?",
                "Menu cài đặt ở đâu?",
                "Làm thế nào để liên hệ hỗ trợ con người?",
                "Làm thế nào để thiết lập đánh giá khách hàng?"
            },
            MinimumRole = UserRole.Manager
        };

        _contextualHelp["Support_vi"] = new ContextualHelp
        {
            PageRoute = "Support",
            FunctionName = "Hỗ trợ & Dịch vụ",
            WelcomeMessage = "Nhận trợ giúp và truy cập các dịch vụ PRINOZO bổ sung.",
            CommonQuestions = new List<string>
            {
                "Làm thế nào để liên hệ hỗ trợ con người?",
                "Tôi có thể quản lý cài đặt ở đâu?",
                "Làm thế nào để thiết lập đánh giá khách hàng?",
                "Làm thế nào để nhận hỗ trợ kỹ thuật?",
                "Portal chủ doanh nghiệp ở đâu?"
            },
            MinimumRole = UserRole.Staff
        };

        _contextualHelp["General_vi"] = new ContextualHelp
        {
            PageRoute = "General",
            FunctionName = "Trợ giúp Chung",
            WelcomeMessage = "Chào mừng đến với PRINOZO Salon POS! Tôi có thể giúp bạn với đơn hàng, thanh toán, cuộc hẹn và nhiều hơn nữa.",
            CommonQuestions = new List<string>
            {
                "Làm thế nào để tạo đơn hàng?",
                "Làm thế nào để xử lý thanh toán?",
                "Cài đặt ở đâu?",
                "Làm thế nào để lên lịch cuộc hẹn?",
                "Làm thế nào để in hóa đơn?"
            },
            MinimumRole = UserRole.Staff
        };
    }

    /// <summary>
    /// Supplies eight built-in articles with fixed, readable Ids. LastUpdated and Relevance are not
    /// set here, so they keep the model's defaults.
    /// </summary>
    private async Task InitializeBasicKnowledgeAsync()
    {
        // Initialize with basic knowledge when files are not available
        var basicArticles = new List<KnowledgeArticle>
        {
            new KnowledgeArticle
            {
                Id = "basic-navigation",
                Title = "Basic System Navigation",
                Content = "Use the hamburger menu (☰) on the left to navigate between different sections of the POS system. Main sections include Sales, Orders, Customers, and Reports.",
                Summary = "How to navigate the POS system using the main menu",
                Category = "General",
                Tags = new List<string> { "navigation", "menu", "basic" }
            },
            new KnowledgeArticle
            {
                Id = "create-order",
                Title = "Creating a Service Order",
                Content = "Go to Main Menu → Sales → Sales - Services. Select staff member, choose service category and specific service, add to order, enter customer phone number, and submit order.",
                Summary = "Step-by-step guide to creating service orders",
                Category = "Sales",
                Tags = new List<string> { "order", "sales", "service" }
            },
            new KnowledgeArticle
            {
                Id = "process-payment",
                Title = "Processing Payments",
                Content = "After creating an order, choose payment method: Cash (auto-opens drawer), Credit Card (routes to terminal), Gift Card (enter card number), or Reward Points (minimum 500 points).",
                Summary = "How to process different types of payments",
                Category = "Payments",
                Tags = new List<string> { "payment", "cash", "credit card", "gift card" }
            },
            new KnowledgeArticle
            {
                Id = "settings-redirect",
                Title = "Settings and Configuration",
                Content = "⚠️ IMPORTANT: The PRINOZO Salon POS app does not provide settings functionality. All system configurations must be managed through the PRINOZO Web Portal at https://portal.example. You will need administrator or manager level access to make changes. Settings include payment terminals, printers, SMS reminders, staff management, and store configuration. Changes sync automatically to the POS app within 5-10 minutes.",
                Summary = "Settings are not available in the POS app - use web portal instead",
                Category = "Settings",
                Tags = new List<string> { "settings", "configuration", "portal", "web", "admin" }
            },
            new KnowledgeArticle
            {
                Id = "payment-terminal-config",
                Title = "Payment Terminal Configuration",
                Content = "Payment terminal configuration is not available in the Salon POS app. All payment settings must be configured through the PRINOZO Web Portal at https://portal.example → Store Settings → Payment Configuration. You can configure terminal selection (SPin, ValorPay, PAX), IP addresses, ports, merchant accounts, and test connectivity. Changes sync automatically to the POS app.",
                Summary = "Configure payment terminals through the web portal only",
                Category = "Settings",
                Tags = new List<string> { "payment", "terminal", "configuration", "settings", "portal" }
            },
            new KnowledgeArticle
            {
                Id = "printer-config",
                Title = "Printer Configuration",
                Content = "Printer configuration is not available in the Salon POS app. All printer settings must be configured through the PRINOZO Web Portal at https://portal.example → Store Settings → Printer Configuration. You can set network IP addresses, ports, receipt formats, paper sizes, and test connectivity. The POS app automatically uses the printer configuration from the web portal.",
                Summary = "Configure printers through the web portal only",
                Category = "Settings",
                Tags = new List<string> { "printer", "configuration", "settings", "portal", "receipt" }
            },
            new KnowledgeArticle
            {
                Id = "sms-config",
                Title = "SMS Reminder Configuration",
                Content = "SMS reminder configuration is not available in the Salon POS app. All SMS settings must be configured through the PRINOZO Web Portal at https://portal.example → Store Settings → SMS Configuration. You can configure Twilio API settings, reminder timing (default 24 hours), message templates, and enable/disable the service. Changes sync automatically to the POS app.",
                Summary = "Configure SMS reminders through the web portal only",
                Category = "Settings",
                Tags = new List<string> { "sms", "reminders", "configuration", "settings", "portal", "twilio" }
            },
            new KnowledgeArticle
            {
                Id = "where-settings",
                Title = "Where Are Settings?",
                Content = "If you're looking for settings or configuration options, they are not available in the PRINOZO Salon POS app. All settings must be managed through the web portal at https://portal.example. This includes payment terminals, printers, SMS reminders, staff accounts, store information, and all other configurations. You need administrator or manager level access to modify settings.",
                Summary = "Settings are only available in the web portal, not in the POS app",
                Category = "Settings",
                Tags = new List<string> { "settings", "where", "location", "portal", "configuration" }
            }
        };

        // Appends after whatever `_articles` already holds.
        _articles.AddRange(basicArticles);
    }

    /// <summary>
    /// Splits markdown at each header line made of 1 to 6 '#' characters followed by whitespace.
    /// The header text becomes Title, the '#' count becomes Level, and the lines up to the next
    /// header become Content. For example, "# A\nx\n## B\ny" gives (A, 1, "x") and (B, 2, "y").
    /// </summary>
    private List<MarkdownSection> ParseMarkdownSections(string content)
    {
        var sections = new List<MarkdownSection>();
        var headerPattern = @"^(#{1,6})\s+(.+)$";
        // Splits on '\n' only, so lines from CRLF files keep a trailing '\r' in Content. Header
        // titles lose it through Trim.
        var lines = content.Split('\n');
        var currentSection = new MarkdownSection();
        var currentContent = new List<string>();

        foreach (var line in lines)
        {
            var match = Regex.Match(line, headerPattern, RegexOptions.Multiline);
            if (match.Success)
            {
                // Save previous section if it has content
                if (!string.IsNullOrEmpty(currentSection.Title))
                {
                    // A header followed directly by another header still becomes a section, with
                    // empty Content.
                    currentSection.Content = string.Join("\n", currentContent);
                    sections.Add(currentSection);
                }

                // Start new section
                currentSection = new MarkdownSection
                {
                    Title = match.Groups[2].Value.Trim(),
                    Level = match.Groups[1].Value.Length
                };
                // Clearing is safe because the previous section's content was already joined into
                // its own string.
                currentContent.Clear();
            }
            else
            {
                currentContent.Add(line);
            }
        }

        // Add the last section
        if (!string.IsNullOrEmpty(currentSection.Title))
        {
            currentSection.Content = string.Join("\n", currentContent);
            sections.Add(currentSection);
        }

        return sections;
    }

    /// <summary>
    /// Reads Q/A pairs. A line starting "Q:" or "**Q:" opens an entry, and "A:" or "**A:" starts
    /// its answer. Later non-blank lines extend the answer, and a blank line closes it by joining
    /// the lines with spaces. An entry is kept when the next question arrives only if its answer
    /// was closed by a blank line. The final entry is kept if it collected any answer lines.
    /// </summary>
    private List<FAQEntry> ParseFAQContent(string content)
    {
        var entries = new List<FAQEntry>();
        var lines = content.Split('\n');
        var currentEntry = new FAQEntry();
        var currentAnswer = new List<string>();
        var inAnswer = false;

        foreach (var line in lines)
        {
            // `StartsWith` is applied to the raw line, so an indented "  Q:" is not seen as a
            // question. While inside an answer, such a line is added to the answer.
            if (line.StartsWith("**Q:") || line.StartsWith("Q:"))
            {
                // Save previous entry
                if (!string.IsNullOrEmpty(currentEntry.Question) && !string.IsNullOrEmpty(currentEntry.Answer))
                {
                    entries.Add(currentEntry);
                }

                // Start new entry
                currentEntry = new FAQEntry
                {
                    Question = line.Replace("**Q:", "").Replace("Q:", "").Trim(),
                    Category = "General"
                };
                currentAnswer.Clear();
                inAnswer = false;
            }
            else if (line.StartsWith("A:") || line.StartsWith("**A:"))
            {
                inAnswer = true;
                // An answer line seen before any question attaches to an entry with no Question,
                // which is never saved.
                currentAnswer.Add(line.Replace("**A:", "").Replace("A:", "").Trim());
            }
            else if (inAnswer && !string.IsNullOrWhiteSpace(line))
            {
                currentAnswer.Add(line);
            }
            else if (inAnswer && string.IsNullOrWhiteSpace(line))
            {
                // The blank line sets Answer, which is what lets the next question save this
                // entry.
                currentEntry.Answer = string.Join(" ", currentAnswer).Trim();
                inAnswer = false;
            }
        }

        // Add last entry
        if (!string.IsNullOrEmpty(currentEntry.Question) && currentAnswer.Any())
        {
            currentEntry.Answer = string.Join(" ", currentAnswer).Trim();
            entries.Add(currentEntry);
        }

        return entries;
    }

    private string GenerateSummary(string content)
    {
        if (string.IsNullOrEmpty(content))
            return string.Empty;

        // Extract first sentence or first 150 characters
        var sentences = content.Split('.', StringSplitOptions.RemoveEmptyEntries);
        if (sentences.Length > 0)
        {
            var firstSentence = sentences[0].Trim() + ".";
            // A long first sentence is cut to 147 characters plus "...", exactly 150 in total.
            return firstSentence.Length > 150 ? firstSentence.Substring(0, 147) + "..." : firstSentence;
        }

        // Reached only when the content has nothing but periods, such as "...", which is returned
        // unchanged.
        return content.Length > 150 ? content.Substring(0, 147) + "..." : content;
    }

    private string DetermineCategory(string title)
    {
        var titleLower = title.ToLower();

        // Checks run in order and the first match wins, on substrings of the lowercased title. For
        // example, "Customer Payment History" becomes "Payments" because the payment check comes
        // before the customer check.
        if (titleLower.Contains("order") || titleLower.Contains("sale") || titleLower.Contains("service"))
            return "Sales";
        if (titleLower.Contains("payment") || titleLower.Contains("cash") || titleLower.Contains("card"))
            return "Payments";
        if (titleLower.Contains("appointment") || titleLower.Contains("schedule") || titleLower.Contains("calendar"))
            return "Appointments";
        if (titleLower.Contains("customer") || titleLower.Contains("client"))
            return "Customers";
        if (titleLower.Contains("report") || titleLower.Contains("analytics"))
            return "Reports";
        if (titleLower.Contains("staff") || titleLower.Contains("employee") || titleLower.Contains("shift"))
            return "Staff";
        if (titleLower.Contains("gift card"))
            return "Gift Cards";

        return "General";
    }

    private List<string> ExtractTags(string content)
    {
        var tags = new HashSet<string>();
        // Lowercases and splits on spaces, tabs, newlines and basic punctuation. Other symbols
        // such as '(' stay inside words.
        var words = content.ToLower().Split(new[] { ' ', '\n', '\t', '.', ',', ':', ';' }, StringSplitOptions.RemoveEmptyEntries);
        
        // Extract meaningful words (longer than 3 chars, not common words)
        foreach (var word in words.Where(w => w.Length > 3 && !IsCommonWord(w)).Take(10))
        {
            tags.Add(word);
        }

        return tags.ToList();
    }

    private bool IsCommonWord(string word)
    {
        return new HashSet<string> { "the", "and", "for", "are", "but", "not", "you", "all", "can", "her", "was", "one", "our", "had", "have", "this", "that", "with", "will", "your" }.Contains(word);
    }

    private float CalculateRelevanceScore(KnowledgeArticle article, string[] searchTerms, UserContext context)
    {
        float score = 0;
        // Matches against title, content and tags together, all lowercased.
        var articleText = (article.Title + " " + article.Content + " " + string.Join(" ", article.Tags)).ToLower();

        foreach (var term in searchTerms)
        {
            // Uses substring matching, so "card" also matches "cards" or "discard".
            if (articleText.Contains(term))
            {
                // Title matches get higher score
                if (article.Title.ToLower().Contains(term))
                    score += 2.0f;
                else
                    score += 1.0f;
            }
        }

        // Boost score for contextually relevant articles
        if (context.CurrentPage.Contains(article.Category, StringComparison.OrdinalIgnoreCase))
        {
            // Adds 1 when the user's current page name contains the category, such as page
            // "SalesHistory" with category "Sales". It is added once, before averaging, so a
            // one-term query with no text hits still scores 1.0 on such a page and passes the
            // search threshold.
            score += 1.0f;
        }

        // Example: "cash payment" against "Processing Payments", whose content mentions cash,
        // scores 1 + 2 = 3, and 3 / 2 terms = 1.5, or 2.0 with the page boost.
        return score / searchTerms.Length; // Normalize
    }

    private bool IsArticleAccessibleToRole(KnowledgeArticle article, UserRole userRole)
    {
        // For now, all articles are accessible to all roles
        return true;
    }

    private List<string> ExtractPageKeywords(string pageRoute)
    {
        var keywords = new List<string>();
        
        // The route checks are case-sensitive and add up. For example, "OrderPaymentPage" gets
        // both the order and payment keyword lists, with "payment" appearing twice.
        if (pageRoute.Contains("Order")) keywords.AddRange(new[] { "order", "sale", "service", "payment" });
        if (pageRoute.Contains("Appointment")) keywords.AddRange(new[] { "appointment", "schedule", "calendar", "booking" });
        if (pageRoute.Contains("Customer")) keywords.AddRange(new[] { "customer", "client", "reward", "points" });
        if (pageRoute.Contains("Payment")) keywords.AddRange(new[] { "payment", "cash", "card", "transaction" });
        if (pageRoute.Contains("Report")) keywords.AddRange(new[] { "report", "analytics", "sales", "performance" });
        if (pageRoute.Contains("Setting") || pageRoute.Contains("Config")) keywords.AddRange(new[] { "settings", "configuration", "portal", "setup", "admin" });
        
        return keywords;
    }

    private bool IsArticleRelevantToPage(KnowledgeArticle article, List<string> pageKeywords, string functionName)
    {
        // Uses title and content but not tags. One keyword found as a substring is enough.
        var articleText = (article.Title + " " + article.Content).ToLower();
        return pageKeywords.Any(keyword => articleText.Contains(keyword));
    }

    private float CalculateSimilarity(KnowledgeArticle article1, KnowledgeArticle article2)
    {
        // Simple similarity calculation based on common tags and category
        float similarity = 0;
        
        // Categories must match exactly, including case.
        if (article1.Category == article2.Category)
            similarity += 0.5f;

        var commonTags = article1.Tags.Intersect(article2.Tags).Count();
        // Shared tags are divided by the longer tag list and weighted by 0.5. If one list is empty
        // this adds 0. If both are empty, 0/0 gives NaN, and a NaN score fails the 0.2 check in
        // `FindRelatedArticlesAsync`.
        similarity += (float)commonTags / Math.Max(article1.Tags.Count, article2.Tags.Count) * 0.5f;

        return similarity;
    }

    // Helper classes
    private class MarkdownSection
    {
        public string Title { get; set; } = string.Empty;
        public string Content { get; set; } = string.Empty;
        /// <summary>
        /// Set by the parser from the number of '#' characters, from 1 to 6.
        /// </summary>
        public int Level { get; set; }
    }

    private class FAQEntry
    {
        public string Question { get; set; } = string.Empty;
        public string Answer { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
    }
}
