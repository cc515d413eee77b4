using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Interface for AI-powered support and training service
/// Provides intelligent assistance, knowledge base access, and user training capabilities
/// </summary>
public interface IAISupportService
{
    /// <summary>
    /// Processes a support query using AI and returns contextual help
    /// </summary>
    /// <param name="query">User's question or issue description</param>
    /// <param name="context">Current user context and system state</param>
    /// <returns>AI-generated support response with actions and resources</returns>
    Task<AISupportResponse> ProcessSupportQueryAsync(string query, UserContext context);

    /// <summary>
    /// Retrieves contextual help for a specific page or function
    /// </summary>
    /// <param name="currentPage">Current page or function name</param>
    /// <param name="userRole">User's role (Staff, Manager, Owner)</param>
    /// <returns>Contextual help information specific to the current context</returns>
    Task<ContextualHelp> GetContextualHelpAsync(string currentPage, UserRole userRole);

    /// <summary>
    /// Retrieves contextual help for a specific page or function in the specified language
    /// </summary>
    /// <param name="currentPage">Current page or function name</param>
    /// <param name="userRole">User's role (Staff, Manager, Owner)</param>
    /// <param name="language">Language code (en, id, zh)</param>
    /// <returns>Contextual help information specific to the current context</returns>
    Task<ContextualHelp> GetContextualHelpAsync(string currentPage, UserRole userRole, string language);

    /// <summary>
    /// Searches the knowledge base for relevant articles and procedures
    /// </summary>
    /// <param name="searchTerm">Search keywords or phrases</param>
    /// <param name="context">User context for relevant filtering</param>
    /// <returns>List of relevant knowledge articles</returns>
    Task<List<KnowledgeArticle>> SearchKnowledgeBaseAsync(string searchTerm, UserContext context);

    /// <summary>
    /// Provides proactive help suggestions based on user behavior patterns
    /// </summary>
    /// <param name="context">Current user context and activity</param>
    /// <returns>List of proactive help suggestions</returns>
    Task<List<ProactiveHelpSuggestion>> GetProactiveHelpSuggestionsAsync(UserContext context);

    /// <summary>
    /// Analyzes common support queries and generates insights
    /// </summary>
    /// <param name="startDate">Analysis start date</param>
    /// <param name="endDate">Analysis end date</param>
    /// <returns>Support analytics and trending issues</returns>
    Task<SupportAnalytics> AnalyzeSupportTrendsAsync(DateTime startDate, DateTime endDate);

    /// <summary>
    /// Retrieves quick reply suggestions for common support scenarios
    /// </summary>
    /// <param name="category">Support category (payment, appointments, etc.)</param>
    /// <param name="userRole">User's role for relevant suggestions</param>
    /// <returns>List of quick reply options</returns>
    Task<List<QuickReply>> GetQuickRepliesAsync(string category, UserRole userRole);

    /// <summary>
    /// Retrieves quick reply suggestions for common support scenarios in the specified language
    /// </summary>
    /// <param name="category">Support category (payment, appointments, etc.)</param>
    /// <param name="userRole">User's role for relevant suggestions</param>
    /// <param name="language">Language code (en, id, zh)</param>
    /// <returns>List of quick reply options</returns>
    Task<List<QuickReply>> GetQuickRepliesAsync(string category, UserRole userRole, string language);

    /// <summary>
    /// Creates a guided workflow for complex tasks
    /// </summary>
    /// <param name="taskName">Name of the task to guide</param>
    /// <param name="userRole">User's role for appropriate workflow</param>
    /// <returns>Step-by-step guided workflow</returns>
    Task<List<TrainingStep>> CreateGuidedWorkflowAsync(string taskName, UserRole userRole);

    /// <summary>
    /// Escalates a support request to human support
    /// </summary>
    /// <param name="request">Support request to escalate</param>
    /// <param name="escalationReason">Reason for escalation</param>
    /// <returns>True if escalation was successful</returns>
    Task<bool> EscalateSupportRequestAsync(SupportRequest request, string escalationReason);

    /// <summary>
    /// Records user feedback on support responses for AI improvement
    /// </summary>
    /// <param name="requestId">Original request ID</param>
    /// <param name="rating">User rating (1-5)</param>
    /// <param name="feedback">Optional text feedback</param>
    /// <returns>True if feedback was recorded successfully</returns>
    Task<bool> RecordFeedbackAsync(string requestId, int rating, string feedback);

    /// <summary>
    /// Retrieves training modules available for a specific role
    /// </summary>
    /// <param name="userRole">User's role</param>
    /// <returns>List of relevant training modules</returns>
    Task<List<TrainingModule>> GetTrainingModulesAsync(UserRole userRole);

    /// <summary>
    /// Updates user's training progress
    /// </summary>
    /// <param name="userId">User ID</param>
    /// <param name="moduleId">Training module ID</param>
    /// <param name="isCompleted">Whether module is completed</param>
    /// <param name="score">Training score (0-100)</param>
    /// <returns>True if progress was updated successfully</returns>
    Task<bool> UpdateTrainingProgressAsync(string userId, string moduleId, bool isCompleted, int score);

    /// <summary>
    /// Generates dynamic training content based on user's difficulty areas
    /// </summary>
    /// <param name="topic">Training topic or skill area</param>
    /// <param name="targetRole">Target user role</param>
    /// <returns>AI-generated training module</returns>
    Task<TrainingModule> GenerateTrainingModuleAsync(string topic, UserRole targetRole);

    /// <summary>
    /// Gets personalized action recommendations
    /// </summary>
    /// <param name="context">User context and current activity</param>
    /// <returns>List of recommended actions for the user</returns>
    Task<List<SupportAction>> GetPersonalizedRecommendationsAsync(UserContext context);

    /// <summary>
    /// Checks the availability and health of the AI support service
    /// </summary>
    /// <returns>True if service is available, false otherwise</returns>
    Task<bool> IsServiceAvailableAsync();

    /// <summary>
    /// Gets support statistics and analytics
    /// </summary>
    /// <returns>Support service analytics</returns>
    Task<SupportAnalytics> GetSupportStatisticsAsync();
}
