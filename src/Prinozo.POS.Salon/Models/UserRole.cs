namespace Prinozo.POS.Salon.Models;

/// <summary>
/// Represents user roles in the salon management system
/// </summary>
public enum UserRole
{
    /// <summary>
    /// Numbering starts at 1, so an unset role (0) is not Staff.
    /// </summary>
    Staff = 1,        // Basic staff member
    Manager = 2,      // Store manager with elevated permissions
    Owner = 3,        // Business owner with full access
    Admin = 4         // System administrator
}
