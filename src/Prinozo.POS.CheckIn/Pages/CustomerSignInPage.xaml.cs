using Prinozo.POS.CheckIn.ViewModels;

namespace Prinozo.POS.CheckIn.Pages;

public partial class CustomerSignInPage : ContentPage, IDisposable
{
    private readonly CustomerSignInViewModel _viewModel;
    private bool _disposed = false;

    public CustomerSignInPage(CustomerSignInViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
        
        // Listen for page size changes to update layout
        SizeChanged += OnPageSizeChanged;
    }
    
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        
        // Wait for layout to settle
        Dispatcher.Dispatch(async () =>
        {
            // Delayed so layout and display info settle first; OnAppearing goes on loading the
            // video without waiting.
            await Task.Delay(100);
            UpdateVideoLayout();
        });
        
        await _viewModel.LoadVideoUrlAsync();
    }
    
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        
        // Cleanup resources
        Dispose();
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    
    protected virtual void Dispose(bool disposing)
    {
        // Dispose runs on every OnDisappearing, so repeat calls must do nothing and the view model
        // is disposed only once.
        if (_disposed) return;
        
        if (disposing)
        {
            // Dispose ViewModel
            _viewModel?.Dispose();
        }
        
        _disposed = true;
    }

    private void OnPageSizeChanged(object? sender, EventArgs e)
    {
        UpdateVideoLayout();
    }

    /// <summary>
    /// Other platforms keep the XAML layout: video in column 0, form in column 1.
    /// </summary>
    private void UpdateVideoLayout()
    {
        // Only adjust the layout on Android
        if (DeviceInfo.Platform != DevicePlatform.Android)
            return;

        var displayInfo = DeviceDisplay.MainDisplayInfo;
        // Any orientation other than Portrait, including Unknown, gets the landscape layout.
        var isPortrait = displayInfo.Orientation == DisplayOrientation.Portrait;
        
        Console.WriteLine($"UpdateVideoLayout: Orientation={displayInfo.Orientation}, IsPortrait={isPortrait}");

        // Show/hide video container
        VideoContainer.IsVisible = !isPortrait;

        // Move form panel to appropriate column and span based on orientation
        if (isPortrait)
        {
            // Portrait: Video not visible, form centered spanning full width
            Grid.SetColumn(FormContainer, 0);
            // Span both star columns, since the video column is hidden.
            Grid.SetColumnSpan(FormContainer, 2);
            FormContainer.HorizontalOptions = LayoutOptions.Center;
            FormContainer.VerticalOptions = LayoutOptions.Center;
        }
        else
        {
            // Landscape: Video on left, form on right
            Grid.SetColumn(FormContainer, 1);
            // Reset the span, or the span of 2 set in portrait would persist after rotating back.
            Grid.SetColumnSpan(FormContainer, 1);
            FormContainer.HorizontalOptions = LayoutOptions.Fill;
            FormContainer.VerticalOptions = LayoutOptions.Fill;
        }
    }
}
