using Prinozo.DataModels.Dto;
using Prinozo.POS.CheckIn.Models;
using Prinozo.POS.CheckIn.ViewModels;
using Microsoft.Extensions.Logging;

namespace Prinozo.POS.CheckIn.Pages
{
    /// <summary>
    /// Service selection page
    /// Allows users to select services and optionally choose an employee
    /// Two modes: Service-only (selectionMode = "service") or Category-only (selectionMode = "category")
    /// 
    /// ✅ PATTERN (Same as OrderPage):
    /// - UI updates are AUTOMATIC via data binding
    /// - No code-behind UI generation needed
    /// - ViewModel properties drive all UI updates
    /// </summary>
    public partial class ServiceSelectionPage : ContentPage
    {
        /// <summary>
        /// ✅ CATEGORY-ONLY MODE: Navigate to previous category or go back
        /// </summary>
        private async void OnPreviousClicked(object sender, EventArgs e)
        {
            // Only category-only mode reacts to this button; in service mode, or when the binding
            // context is not a ServiceSelectionViewModel, the click does nothing.
            if (BindingContext is ServiceSelectionViewModel viewModel && viewModel.IsCategoryOnlyMode)
            {
                // While a previous category exists, the click steps back one category and stays on
                // this page; the page is left only from the first category.
                if (viewModel.CanGoBack)
                {
                    // Navigate to previous category
                    var previousCategory = viewModel.NavigateToPreviousCategory();
                    // previousCategory may be null, so the log prints an empty name instead of
                    // throwing.
                    System.Diagnostics.Debug.WriteLine($"⬅️ Navigated to previous category: {previousCategory?.Name}");
                }
                else
                {
                    // Go back to CheckInPage
                    try
                    {
                        // Pops without animation. If this page is not modal the pop throws, so a
                        // plain stack pop is tried next.
                        await Navigation.PopModalAsync(false);
                    }
                    catch
                    {
                        try
                        {
                            await Navigation.PopAsync(false);
                        }
                        catch
                        {
                            // Last fallback pops a modal from the main page's navigation. An
                            // exception here is not caught and ends the async void handler.
                            await Application.Current!.MainPage!.Navigation.PopModalAsync(false);
                        }
                    }
                }
            }
        }
    }
}
