namespace Prinozo.DataModels.Dto
{
    /// <summary>One named store setting; Value holds the setting's JSON.</summary>
    public class SettingDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
