/*
 * Builds the appointment page around an injected AppointmentViewModel, which becomes its binding
 * context, and sends exceptions from construction and from appearing to the injected
 * ModalErrorHandler. The constructor and OnAppearing both wrap their framework step in the same
 * logging and stack-trace calls.
 */
using Prinozo.MobileShared.AppServices;
using Prinozo.MobileShared.DTOs.Appointments;
using Prinozo.MobileShared.DTOs.Queues;
using Prinozo.POS.Salon.ViewModels;
using System.Text.Json;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using Prinozo.POS.Salon.CustomComponent;
using Prinozo.MobileShared.DataModels;

namespace Prinozo.POS.Salon.Pages;

public partial class AppointmentPage : ContentPage
{
    private readonly AppointmentViewModel _viewModel;
    private readonly ModalErrorHandler _modalErrorHandler;

    public AppointmentPage(AppointmentViewModel viewModel, ModalErrorHandler modalErrorHandler)
    {
        try
        {

            LogStartTime();
            GetStackTrace();
            InitializeComponent();
            LogEndTime();
            // The view model is assigned after InitializeComponent, so the XAML controls already
            // exist when their bindings take this context.
            BindingContext = viewModel;
            _viewModel = viewModel;
            LogTimeSpend();
            _modalErrorHandler = modalErrorHandler;
        }
        catch (Exception ex)
        {
            _modalErrorHandler.HandleError(ex);
        }
    }

    protected override async void OnAppearing()
    {
        try
        {
            LogStartTime();
            GetStackTrace();
            base.OnAppearing();
            LogEndTime();
            LogTimeSpend();
        }
        catch (Exception ex)
        {
            // The error is handed to the handler only after a one-second wait.
            await Task.Delay(1000);
            _modalErrorHandler.HandleError(ex);
        }
    }
}
