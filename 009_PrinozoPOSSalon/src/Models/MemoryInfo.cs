namespace Prinozo.POS.Salon.Services;

public class MemoryInfo
{

}
