using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for knowledge base management and search operations
/// Handles loading, indexing, and searching of POS documentation and FAQs
/// </summary>
public interface IKnowledgeBaseService
{
    /// <summary>
    /// Initializes the knowledge base by loading all articles
    /// </summary>
    /// <returns>True if initialization successful</returns>
    Task<bool> InitializeKnowledgeBaseAsync();

    /// <summary>
    /// Loads user manual from file
    /// </summary>
    /// <param name="filePath">Path to user manual file</param>
    /// <returns>True if loaded successfully</returns>
    Task<bool> LoadUserManualAsync(string filePath);

    /// <summary>
    /// Loads FAQ database from file
    /// </summary>
    /// <param name="filePath">Path to FAQ file</param>
    /// <returns>True if loaded successfully</returns>
    Task<bool> LoadFAQDatabaseAsync(string filePath);

    /// <summary>
    /// Searches the knowledge base using full-text search
    /// </summary>
    /// <param name="query">Search query</param>
    /// <param name="context">User context for relevance scoring</param>
    /// <param name="maxResults">Maximum number of results</param>
    /// <returns>List of relevant articles sorted by relevance</returns>
    Task<List<KnowledgeArticle>> SearchAsync(string query, UserContext context, int maxResults = 10);

    /// <summary>
    /// Gets articles by category
    /// </summary>
    /// <param name="category">Article category</param>
    /// <param name="userRole">User role for filtering</param>
    /// <returns>List of articles in the specified category</returns>
    Task<List<KnowledgeArticle>> GetArticlesByCategoryAsync(string category, UserRole userRole);

    /// <summary>
    /// Gets contextual articles for a specific page or function
    /// </summary>
    /// <param name="pageRoute">Current page route</param>
    /// <param name="functionName">Specific function name</param>
    /// <returns>List of contextually relevant articles</returns>
    Task<List<KnowledgeArticle>> GetContextualArticlesAsync(string pageRoute, string functionName);

    /// <summary>
    /// Adds a new article to the knowledge base
    /// </summary>
    /// <param name="article">Article to add</param>
    /// <returns>True if added successfully</returns>
    Task<bool> AddArticleAsync(KnowledgeArticle article);

    /// <summary>
    /// Updates an existing article
    /// </summary>
    /// <param name="articleId">Article ID to update</param>
    /// <param name="updatedArticle">Updated article content</param>
    /// <returns>True if updated successfully</returns>
    Task<bool> UpdateArticleAsync(string articleId, KnowledgeArticle updatedArticle);

    /// <summary>
    /// Gets most viewed articles
    /// </summary>
    /// <param name="userRole">User role for filtering</param>
    /// <param name="count">Number of articles to return</param>
    /// <returns>List of popular articles</returns>
    Task<List<KnowledgeArticle>> GetPopularArticlesAsync(UserRole userRole, int count = 10);

    /// <summary>
    /// Gets recently updated articles
    /// </summary>
    /// <param name="count">Number of articles to return</param>
    /// <returns>List of recently updated articles</returns>
    Task<List<KnowledgeArticle>> GetRecentlyUpdatedArticlesAsync(int count = 10);

    /// <summary>
    /// Gets related articles for a specific article
    /// </summary>
    /// <param name="articleId">Article ID to find related articles for</param>
    /// <param name="maxResults">Maximum number of related articles</param>
    /// <returns>List of related articles</returns>
    Task<List<KnowledgeArticle>> FindRelatedArticlesAsync(string articleId, int maxResults = 5);

    /// <summary>
    /// Gets all available categories
    /// </summary>
    /// <returns>List of unique categories</returns>
    Task<List<string>> GetCategoriesAsync();

    /// <summary>
    /// Gets knowledge base statistics
    /// </summary>
    /// <returns>Statistics about articles, views, and usage</returns>
    Task<KnowledgeBaseStats> GetStatisticsAsync();

    /// <summary>
    /// Refreshes search indexes
    /// </summary>
    /// <returns>True if index refresh was successful</returns>
    Task<bool> RefreshKnowledgeBaseAsync();

    /// <summary>
    /// Exports knowledge base to file
    /// </summary>
    /// <param name="format">Export format (json, csv, xml)</param>
    /// <returns>Export result</returns>
    Task<string> ExportKnowledgeBaseAsync(string format = "json");

    /// <summary>
    /// Records article view for analytics
    /// </summary>
    /// <param name="articleId">Article ID that was viewed</param>
    /// <param name="context">User context</param>
    Task RecordArticleAccessAsync(string articleId, UserContext context);

    /// <summary>
    /// Gets contextual help configuration for a specific page
    /// </summary>
    /// <param name="pageRoute">Current page route</param>
    /// <returns>Contextual help configuration</returns>
    Task<ContextualHelp> GetContextualHelpConfigAsync(string pageRoute);

    /// <summary>
    /// Gets contextual help configuration for a specific page in the specified language
    /// </summary>
    /// <param name="pageRoute">Current page route</param>
    /// <param name="language">Language code (en, id, zh)</param>
    /// <returns>Contextual help configuration</returns>
    Task<ContextualHelp> GetContextualHelpConfigAsync(string pageRoute, string language);
}
