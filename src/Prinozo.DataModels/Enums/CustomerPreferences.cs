namespace Prinozo.DataModels.Enums
{
    /// <summary>
    /// The kind of a customer preference (CustomerPreferencesDto.PreferenceType).
    /// </summary>
    public enum CustomerPreferences
    {
        Allergy
    }
}
