/*
 * Constructs the page and loads its declared UI through InitializeComponent.
 */
using Prinozo.POS.Salon.Handlers;
using Prinozo.POS.Salon.Methods;

namespace Prinozo.POS.Salon.Pages;

public partial class AppointmentPage : ContentPage
{
    public AppointmentPage()
    {
        InitializeComponent();
    }
}
