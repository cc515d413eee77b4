/*
 * A tip amount assigned to one technician by user name.
 */
namespace Prinozo.DataModels.Dto
{
    public class TipAllocationDto
    {
        public string TechUserName { get; set; }
        public decimal Amount { get; set; }
    }
}
