namespace Prinozo.DataModels.Dto;

public class SettingDto
{

}
