namespace Prinozo.TemplateServices.Response;

/// <summary>A chat message as a chat backend returns it (ChatMessage.FromChatMessageResponse).</summary>
public class ChatMessageResponse
{
    public string Content { get; set; }
    public DateTime Timestamp { get; set; }
    public bool IsOwn { get; set; }
}
