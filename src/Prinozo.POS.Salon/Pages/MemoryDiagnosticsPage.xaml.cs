using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

/// <summary>
/// Memory diagnostics page for monitoring application memory usage and garbage collection.
/// </summary>
public partial class MemoryDiagnosticsPage : ContentPage
{
    /// <summary>
    /// The view model comes in through the constructor, so the page is resolved from dependency
    /// injection.
    /// </summary>
    public MemoryDiagnosticsPage(MemoryDiagnosticsViewModel viewModel)
    {
        InitializeComponent();
        // Set after InitializeComponent so the XAML bindings resolve against this view model.
        BindingContext = viewModel;
    }
}
