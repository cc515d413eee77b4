namespace Prinozo.DataModels.Dto
{
    /// <summary>
    /// One preference saved with a customer (e.g. an allergy).
    /// </summary>
    public class CustomerPreferencesDto
    {
        public string? PreferenceValue { get; set; }
        public Enums.CustomerPreferences PreferenceType { get; set; }
    }
}
