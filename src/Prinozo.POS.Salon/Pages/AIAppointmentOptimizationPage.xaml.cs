/*
 * Page that builds its markup-defined UI and binds it to a view model passed into its constructor.
 */
namespace Prinozo.POS.Salon.Pages
{
    public partial class AIAppointmentOptimizationPage : ContentPage
    {
        public AIAppointmentOptimizationPage(ViewModels.AIAppointmentOptimizationViewModel viewModel)
        {
            InitializeComponent();
            // Child elements inherit this context, so their bindings resolve against the view
            // model.
            BindingContext = viewModel;
        }
    }
}
