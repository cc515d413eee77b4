/*
 * Binds the view model and closes with whatever result CloseRequested carries.
 */
namespace Prinozo.POS.Salon.Popups;

public partial class PromoCodePopup : Popup
{
    public PromoCodePopup(PromoCodePopupViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        viewModel.CloseRequested += result => Close(result);
    }
}
