/*
 * A training step with its instruction and the action expected.
 */
namespace Prinozo.POS.Salon.Models;

public class TrainingStep
{
    public string ExpectedAction { get; set; }
    public string Id { get; set; }
    public string Instruction { get; set; }
    public string Title { get; set; }
}
