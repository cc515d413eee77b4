namespace Prinozo.DataModels.Dto;

public class TipAllocationDto
{

}
