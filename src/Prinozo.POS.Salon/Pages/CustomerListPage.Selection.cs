/*
 * Code-behind for the customer list. The first appearance with an empty list loads page 1, so
 * coming back to a filled list does not reload it. Picking an item runs the view model's
 * ForwardCommand.
 */
using Microsoft.Extensions.DependencyInjection;
using Prinozo.POS.Salon.ViewModels;
using Prinozo.DataModels.Dto;
using Microsoft.Maui.Controls;
using Prinozo.POS.Salon.Pages;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Maui.Layouts;
using Prinozo.POS.Salon.Services;

namespace Prinozo.POS.Salon.Pages;

public partial class CustomerListPage : ContentPage
{
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (BindingContext is CrmCustomersViewModel viewModel && viewModel.Customers.Count == 0)
            await viewModel.LoadAsync(1);
    }

    private void OnCustomerSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // A cleared selection arrives with a null item and does nothing.
        if (e.SelectedItem != null && BindingContext is CrmCustomersViewModel viewModel)
            viewModel.ForwardCommand.Execute(null);
    }
}
