namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// The appointment book's view model (AppointmentPage; the reminder worker takes it too).
/// </summary>
public partial class AppointmentViewModel : ObservableObject
{
    private readonly IAppointmentService _appointmentService;

    public AppointmentViewModel(IAppointmentService appointmentService)
    {
        _appointmentService = appointmentService;
    }
}
