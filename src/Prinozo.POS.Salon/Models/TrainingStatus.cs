namespace Prinozo.POS.Salon.Models;

/// <summary>
/// Represents the training completion status
/// </summary>
public enum TrainingStatus
{
    /// <summary>
    /// Values start at 1, so a default-initialized status (0) matches no named member.
    /// </summary>
    NotStarted = 1,   // Training not yet begun
    InProgress = 2,   // Training currently ongoing
    Completed = 3,    // Training successfully completed
    Paused = 4,       // Training temporarily paused
    Failed = 5        // Training failed
}
