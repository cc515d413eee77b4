/*
 * Wraps training modules in an untyped object list that starts empty.
 */
namespace Prinozo.POS.Salon.Services
{
    public class TrainingModulesResponse
    {
        public List<object> Modules
        {
            get; set;
        } = new();
    }
}
