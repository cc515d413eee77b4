/*
 * Defines the salon order screen as a .NET MAUI content page whose only behavior here is building
 * its markup-defined layout when constructed.
 */
using Prinozo.POS.Salon.Data.data_source;
using Prinozo.POS.Salon.Services.App;
using Prinozo.POS.Salon.Services.Navigation;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Prinozo.POS.Salon.Services.Api;
using Prinozo.POS.Salon.Services.Zout;
using Prinozo.POS.Salon.Services.Logger;
using Prinozo.POS.Salon.ViewModels.OrderViewModel;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Services.PrintManager;
using Prinozo.Integration.Printer.Utilities;
using Prinozo.Integration.Printer.Models;
using Prinozo.Integration.Printer.ViewModels;
using Prinozo.POS.Salon.Resources.Strings;
using CommunityToolkit.Maui.Alerts;
using Prinozo.POS.Salon.Services.Connectivity;
using Prinozo.POS.Salon.Services.QrCode;
using Prinozo.POS.Salon.Shared.StateManagement;
using Prinozo.POS.Salon.Services.RestoreManager;
using System.Text.Json;

namespace Prinozo.POS.Salon.Pages;

/// <summary>
/// Order Page - orders
/// </summary>
public partial class OrderPage : ContentPage
{
	#region init

	/// <summary>
	/// Takes no arguments, so creating the page needs no dependency injection.
	/// </summary>
	public OrderPage()
	{
		// Loads the XAML layout and assigns named elements; any code reading those elements must
		// run after this call, or it finds them null.
		InitializeComponent();
	}

  #endregion
}
