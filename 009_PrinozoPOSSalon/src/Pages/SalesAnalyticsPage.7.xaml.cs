using Microsoft.Maui.Controls;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;

namespace Prinozo.POS.Salon.Pages;

public partial class SalesAnalyticsPage : ContentPage
{
}
