using Microsoft.Maui.Controls;

namespace Prinozo.POS.Salon.Pages;

[XamlFilePath("Pages\\AppointmentPage.xaml")]
public partial class AppointmentPage : ContentPage
{
}
