namespace Prinozo.POS.Salon.ViewModels
{
    /// <summary>
    /// Who a chat message comes from, as the support chat page picks its bubble.
    /// </summary>
    public enum MessageType
    {
        User,
        AI,
        Escalation
    }
}
