using Microsoft.Extensions.DependencyInjection;
using Prinozo.POS.Salon.Configurations;
using Prinozo.POS.Salon.IServices;
using Prinozo.POS.Salon.Repositories.Interfaces;
using Prinozo.POS.Salon.Utilities;
using Prinozo.POS.Salon.ViewModels;
using Prinozo.DataModels.Dto;
using Microsoft.Maui.Controls;
using Prinozo.POS.Salon.Pages;
using CommunityToolkit.Mvvm.DependencyInjection;
using Prinozo.POS.Salon.Controls;
using Microsoft.Maui.Layouts;
using static Prinozo.POS.Salon.Utilities.BarcodeTypeChecker;
using Prinozo.POS.Salon.Services;

namespace Prinozo.POS.Salon.Pages;

public partial class CustomerListPage : ContentPage
{
    /// <summary>
    /// Sets no BindingContext itself; the XAML bindings are compiled against CrmCustomersViewModel.
    /// </summary>
    public CustomerListPage()
    {
        // Builds the XAML layout; named elements exist only after this call.
        InitializeComponent();
    }
}
