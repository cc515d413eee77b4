namespace Prinozo.POS.Salon.Models;

/// <summary>
/// Represents the processing status of a support request
/// </summary>
public enum SupportRequestStatus
{
    /// <summary>
    /// Values start at 1, so a default-initialized status (0) matches no named member.
    /// </summary>
    Pending = 1,      // Waiting to be processed
    Processing = 2,   // Currently being processed by AI
    Completed = 3,    // Successfully resolved
    Failed = 4,       // Processing failed
    Escalated = 5     // Escalated to human support
}
