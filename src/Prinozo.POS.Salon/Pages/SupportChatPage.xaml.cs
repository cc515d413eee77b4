/*
 * Hosts the support chat screen, bound to its view model, and passes taps and focus events on to
 * that view model's async commands. A handler on the view model's message collection scrolls the
 * chat view to its end whenever a message is added. That handler is attached in the constructor,
 * attached again on appearing and detached on disappearing. Each async handler catches and logs
 * its own exceptions through the injected logger.
 */
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Extensions.Logging;

namespace Prinozo.POS.Salon.Pages;

public partial class SupportChatPage : ContentPage
{
    private readonly SupportChatViewModel _viewModel;
    private readonly ILogger<SupportChatPage> _logger;

    public SupportChatPage(
        SupportChatViewModel viewModel,
        ILogger<SupportChatPage> logger)
    {
        InitializeComponent();
        
        _viewModel = viewModel;
        _logger = logger;
        
        // Setting the binding context to the injected view model lets the page's bindings read its
        // properties and commands.
        BindingContext = _viewModel;

        // Subscribe to message collection changes for auto-scrolling
        _viewModel.Messages.CollectionChanged += OnMessagesCollectionChanged;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Subscribe for auto-scrolling; removing first keeps a single handler attached
        _viewModel.Messages.CollectionChanged -= OnMessagesCollectionChanged;
        _viewModel.Messages.CollectionChanged += OnMessagesCollectionChanged;
        
        try
        {
            // Update page context
            await _viewModel.UpdatePageContextCommand.ExecuteAsync("SupportChatPage");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating page context on support chat page");
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        
        // Unsubscribe from events
        _viewModel.Messages.CollectionChanged -= OnMessagesCollectionChanged;
    }

    private async void OnMessagesCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Auto-scroll to bottom when new messages are added
        try
        {
            // Only Add actions cause a scroll, so removals, resets and moves leave the position
            // alone; the count check skips the scroll when the collection is empty.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && _viewModel.Messages.Count > 0)
            {
                // Runs the scroll through the page dispatcher; the 100 ms delay gives layout time
                // to place the new item, and double.MaxValue asks for the largest vertical offset
                // so the view goes as far down as its content allows.
                await Dispatcher.DispatchAsync(async () =>
                {
                    // Small delay to ensure the item is rendered
                    await Task.Delay(100);
                    
                    // Scroll to bottom
                    await ChatScrollView.ScrollToAsync(0, double.MaxValue, true);
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error auto-scrolling chat messages");
        }
    }

    private async void OnMessageTapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Taps do nothing when the parameter is not a ChatMessage or the message has no
            // related article id.
            if (e.Parameter is ChatMessage message && !string.IsNullOrEmpty(message.RelatedArticleId))
            {
                // Show related knowledge article
                await _viewModel.ShowKnowledgeArticleCommand.ExecuteAsync(message.RelatedArticleId);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error handling message tap");
        }
    }

    private async void OnSearchEntryFocused(object sender, FocusEventArgs e)
    {
        try
        {
            // If there's search text, perform knowledge base search
            if (sender is Entry entry && !string.IsNullOrWhiteSpace(entry.Text))
            {
                // The search uses the text already in the entry when it gains focus, and empty or
                // whitespace-only text starts no search.
                await _viewModel.SearchKnowledgeBaseCommand.ExecuteAsync(entry.Text);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error handling search entry focus");
        }
    }
}
