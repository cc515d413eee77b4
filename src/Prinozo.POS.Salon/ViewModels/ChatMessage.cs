/*
 * Holds one support chat message for the chat page. Content, Timestamp and IsOwn raise
 * PropertyChanged so bound views refresh, while the other properties are plain values and the
 * computed Type raises no notification of its own.
 */
using System;
using System.ComponentModel;

namespace Prinozo.POS.Salon.ViewModels
{
    public class ChatMessage : INotifyPropertyChanged
    {
        private string _content;
        private DateTime _timestamp;
        private bool _isOwn;

        public string Content 
        { 
            get => _content;
            // Raises PropertyChanged on every set, even when the new value equals the old one.
            set
            {
                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        public DateTime Timestamp 
        { 
            get => _timestamp;
            set
            {
                _timestamp = value;
                OnPropertyChanged(nameof(Timestamp));
            }
        }

        /// <summary>
        /// IsOwn is separate from IsFromUser: the page uses IsOwn to find the user's messages,
        /// while Type reads only IsFromUser and MessageType.
        /// </summary>
        public bool IsOwn 
        { 
            get => _isOwn;
            set
            {
                _isOwn = value;
                OnPropertyChanged(nameof(IsOwn));
            }
        }

        // Set once when the message is created; the support chat view model fills these.
        public bool IsFromUser { get; set; }
        public ChatMessageType MessageType { get; set; }
        public string Language { get; set; } = "en";
        public float ConfidenceScore { get; set; }
        public string Category { get; set; }
        public bool RequiresEscalation { get; set; }
        public string RelatedArticleId { get; set; }
        public List<Prinozo.POS.Salon.Models.TrainingStep> WorkflowSteps { get; set; }

        /// <summary>How the chat page shows the message: the user's own, an escalation, or the assistant's.</summary>
        public ViewModels.MessageType Type =>
            IsFromUser ? ViewModels.MessageType.User : MessageType == ChatMessageType.Escalation ? ViewModels.MessageType.Escalation : ViewModels.MessageType.AI;

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Copies only Content, Timestamp and IsOwn from the response; every other property keeps
        /// its default, such as Language "en" and IsFromUser false.
        /// </summary>
        public static ChatMessage FromChatMessageResponse(Prinozo.TemplateServices.Response.ChatMessageResponse response)
        {
            return new ChatMessage
            {
                Content = response.Content,
                Timestamp = response.Timestamp,
                IsOwn = response.IsOwn
            };
        }
    }
}
