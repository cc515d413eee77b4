/*
 * Drives the support chat page, forwarding load, send and tap work to its view model. After each
 * send, the newest "[TAP]" reply since the user's last message is joined to that message and kept
 * in CurrentTap, and a send without one clears it. Tapping the feedback frame passes a message
 * matching CurrentTap back to the view model. Loading, sending and list changes end by scrolling
 * to the last message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui.Graphics;

namespace Prinozo.POS.Salon.Pages;

public partial class SupportChatPage : ContentPage
{
    /// <summary>
    /// Passes null when useUserTap is false or CurrentTap is null; otherwise it takes the newest
    /// own message whose text equals CurrentTap's text exactly, or else a new unlisted copy of
    /// CurrentTap's content, time and ownership.
    /// </summary>
    private async Task HandleTapFromUserTapAsync(bool useUserTap)
    {
        // 取得與重新點擊部分對應的原始訊息
        ChatMessage? targetMessage = null;

        if (useUserTap && ViewModel.CurrentTap != null)
        {
            // 找到與 CurrentTap 對應的訊息（通常是最後一條）
            targetMessage = ViewModel.Messages.LastOrDefault(m => m.IsOwn && m.Content == ViewModel.CurrentTap.Content);

            // 如果找不到對應訊息，建立一個臨時訊息
            if (targetMessage == null)
            {
                targetMessage = new ChatMessage
                {
                    Content = ViewModel.CurrentTap.Content,
                    Timestamp = ViewModel.CurrentTap.Timestamp,
                    IsOwn = ViewModel.CurrentTap.IsOwn
                };
            }
        }

        await ViewModel.HandleTapCompletedAsync(targetMessage);
    }

    private async void OnUserTapFrameTapped(object? sender, TappedEventArgs e)
    {
        await HandleTapFromUserTapAsync(true);
    }
    public SupportChatPage()
    {
        InitializeComponent();
        BindingContext = new SupportChatViewModel();
        // The task is discarded, so the constructor returns before loading ends and no failure
        // from it is observed here.
        _ = InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        await ViewModel.InitializeAsync();
        ScrollToBottom();
    }

    private async Task HandleTapCompletedAsync()
    {
        try
        {
            // 這裡處理重新點擊結果
            await ViewModel.HandleTapCompletedAsync();
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"處理重新點擊失敗: {ex.Message}");
            // 如果失敗，至少聊天室可以正常使用
        }
    }

    private async void OnBackButtonClicked(object? sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private async void OnSendButtonClicked(object? sender, EventArgs e)
    {
        // Trimming first means text of only spaces becomes empty and is not sent.
        var message = MessageEntry.Text?.Trim();
        if (string.IsNullOrEmpty(message))
            return;

        MessageEntry.Text = string.Empty;
        await ViewModel.SendMessageAsync(message);

        // 尋找系統回覆中包含 TAP 的訊息，並與原始訊息配對
        var lastSystemMessage = Enumerable.Reverse(ViewModel.Messages).TakeWhile(m => !m.IsOwn).FirstOrDefault(m => m.Content.Contains("[TAP]"));
        // Only a "[TAP]" reply that comes after the last own message is used, so it answers this
        // send.
        if (lastSystemMessage != null)
        {
            // 尋找對應的用戶訊息（應該是最後發送的訊息）
            var lastUserMessage = ViewModel.Messages.LastOrDefault(m => m.IsOwn);

            if (lastUserMessage != null)
            {
                // 設定 TAP 回饋，包含原始用戶訊息
                var tapMessage = lastSystemMessage.Content
                    .Replace("[TAP]", "")
                    .Replace("[/TAP]", "")
                    .Trim();

                // For "Hello" this gives "Hello<br/>Try again"; the timestamp is when this handler
                // runs, not when the reply arrived.
                ViewModel.CurrentTap = new ChatMessage
                {
                    Content = $"{lastUserMessage.Content}<br/>{tapMessage}",
                    Timestamp = DateTime.Now,
                    IsOwn = true // 標記為用戶訊息以顯示重新點擊按鈕
                };
            }
        }
        else
        {
            // A send with no "[TAP]" reply after it drops any pending feedback.
            ViewModel.CurrentTap = null;
        }

        ScrollToBottom();
    }

    private void OnMessagesPropertyChanged()
    {
        if (ViewModel.Messages.Count > 0)
        {
            ScrollToBottom();
        }
    }

    private void ScrollToBottom()
    {
        if (ViewModel?.Messages?.Count > 0)
        {
            var lastMessage = ViewModel.Messages[ViewModel.Messages.Count - 1];
            // The target is captured before dispatch, and BeginInvokeOnMainThread queues the
            // scroll on the UI thread and returns at once.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                MessagesListView.ScrollTo(lastMessage, position: ScrollToPosition.End, animate: true);
            });
        }
    }

    // 用戶訊息氣泡樣板
    private DataTemplate CreateOwnMessageTemplate()
    {
        // The factory runs for each rendered item, so every bubble gets its own labels bound to
        // that item's Content and Timestamp.
        return new DataTemplate(() =>
        {
            var contentLabel = new Label
            {
                TextColor = Colors.White,
                FontSize = 16,
                LineBreakMode = LineBreakMode.WordWrap
            };
            contentLabel.SetBinding(Label.TextProperty, new Binding(nameof(ChatMessage.Content)));

            var timeLabel = new Label
            {
                TextColor = Colors.White,
                FontSize = 11,
                Opacity = 0.8,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 2, 0, 0)
            };
            timeLabel.SetBinding(Label.TextProperty, new Binding(nameof(ChatMessage.Timestamp), stringFormat: "{0:HH:mm}"));

            var bubble = new Frame
            {
                CornerRadius = 18,
                Padding = new Thickness(12, 8),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.End,
                MaximumWidthRequest = 280,
                Content = new StackLayout
                {
                    Children = { contentLabel, timeLabel }
                }
            };
            // If "Taupe" is in neither dictionary, FindResource returns null and null is set as
            // the background.
            bubble.SetValue(VisualElement.BackgroundColorProperty, FindResource("Taupe"));

            // The 50 left and 10 right margins, End alignment and the 280 width cap keep own
            // bubbles on the right.
            return new Grid
            {
                Margin = new Thickness(50, 5, 10, 5),
                Children = { bubble }
            };
        });
    }

    private object? FindResource(string key)
    {
        // Page resources are checked before application resources, so a page entry overrides an
        // app-wide one with the same key.
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
