namespace Prinozo.DataModels.Dto;

public class CategoryDto
{

}
