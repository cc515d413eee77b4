/*
 * Hosts a support chat panel that works through a SupportChatViewModel, which arrives either
 * through the constructor or later as the BindingContext. A view model is adopted at most once, so
 * a later BindingContext change keeps the first view model and its subscription. Help requests
 * open the chat if it is hidden, put the text in CurrentMessage and run SendMessageCommand. Each
 * message added while the chat is visible scrolls the chat to the bottom on the dispatcher.
 * Exceptions are caught and logged if a logger is present.
 */
using System;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using System.Collections.Specialized;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Prinozo.POS.Salon.Controls;

public partial class SupportChatWidget : ContentView
{
    /// <summary>
    /// Stays null after the parameterless constructor until a SupportChatViewModel is bound, so
    /// every method checks it before use.
    /// </summary>
    private SupportChatViewModel? _viewModel;
    private ILogger<SupportChatWidget>? _logger;

    public SupportChatWidget()
    {
        InitializeComponent();
    }

    public SupportChatWidget(SupportChatViewModel viewModel, ILogger<SupportChatWidget> logger)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _logger = logger;
        // _viewModel is assigned first, so the OnBindingContextChanged call this triggers skips
        // its own subscription and the handler is attached only once.
        BindingContext = _viewModel;

        // Subscribe to message collection changes for auto-scrolling
        if (_viewModel?.Messages != null)
        {
            _viewModel.Messages.CollectionChanged += OnMessagesCollectionChanged;
        }
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (BindingContext is SupportChatViewModel vm && _viewModel == null)
        {
            _viewModel = vm;
            // Handler can still be null at this point, which leaves _logger null and causes later
            // errors to be swallowed without logging.
            _logger = Handler?.MauiContext?.Services?.GetService<ILogger<SupportChatWidget>>();

            // Subscribe to message collection changes for auto-scrolling
            if (_viewModel?.Messages != null)
            {
                _viewModel.Messages.CollectionChanged += OnMessagesCollectionChanged;
            }
        }
    }

    public async Task UpdatePageContextAsync(string pageName)
    {
        try
        {
            if (_viewModel?.UpdatePageContextCommand != null)
            {
                await _viewModel.UpdatePageContextCommand.ExecuteAsync(pageName);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error updating page context to {PageName}", pageName);
        }
    }

    public async Task ShowHelpMessageAsync(string message)
    {
        try
        {
            if (_viewModel == null) return;

            // Show chat if it's not visible
            if (!_viewModel.IsChatVisible && _viewModel.ToggleChatVisibilityCommand != null)
            {
                await _viewModel.ToggleChatVisibilityCommand.ExecuteAsync(null);
            }

            // Send the message
            _viewModel.CurrentMessage = message;
            if (_viewModel.SendMessageCommand != null)
            {
                await _viewModel.SendMessageCommand.ExecuteAsync(null);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error showing help message");
        }
    }

    public async Task ShowContextualHelpAsync(string functionName)
    {
        try
        {
            var helpMessage = $"How do I use {functionName}?";
            await ShowHelpMessageAsync(helpMessage);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error showing contextual help for {FunctionName}", functionName);
        }
    }

    /// <summary>
    /// This is an async void event handler, so nothing awaits it; the catch keeps exceptions from
    /// escaping onto the dispatcher.
    /// </summary>
    private async void OnMessagesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        try
        {
            // Auto-scroll to bottom when new messages are added
            if (e.Action == NotifyCollectionChangedAction.Add &&
                _viewModel?.Messages?.Count > 0 &&
                _viewModel.IsChatVisible)
            {
                // Dispatch UI update on main thread
                await Dispatcher.DispatchAsync(async () =>
                {
                    // Small delay to ensure UI has updated
                    await Task.Delay(50);
                    // Passing double.MaxValue as the Y offset scrolls to the end, whatever the
                    // content height is.
                    await CompactChatScrollView.ScrollToAsync(0, double.MaxValue, animated: true);
                });
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error auto-scrolling compact chat messages");
        }
    }
}
