namespace Prinozo.POS.Salon.Models;

/// <summary>The store's authorization passcodes, one per role (e.g. "Manager", "Supervisor").</summary>
public class PermissionSetting
{
    public Dictionary<string, string> PassCodes { get; set; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>The role's passcode, or an empty string when the role has none.</summary>
    public string GetPassCodeForRole(string role)
    {
        return PassCodes.TryGetValue(role, out var passCode) ? passCode ?? string.Empty : string.Empty;
    }
}
