/*
 * Page code-behind whose constructor builds the layout declared in its XAML markup.
 */
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class SalesAnalyticsPage : ContentPage
{
	public SalesAnalyticsPage()
	{
		InitializeComponent();
	}
}
