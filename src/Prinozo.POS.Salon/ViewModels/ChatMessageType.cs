namespace Prinozo.POS.Salon.ViewModels
{
    /// <summary>
    /// Defines the types of chat messages
    /// </summary>
    public enum ChatMessageType
    {
        /// <summary>
        /// Kinds of chat messages, used to choose how each message is shown.
        /// </summary>
        Text,
        Welcome,
        System,
        Error,
        Article,
        SearchResults,
        Workflow,
        Training,
        Escalation
    }
}
