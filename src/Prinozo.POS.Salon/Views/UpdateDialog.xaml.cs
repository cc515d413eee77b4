/*
 * Wraps an update view model in a fixed 300 by 200 transparent popup that tapping outside cannot
 * dismiss, and lets the view model close that popup itself.
 */
namespace Prinozo.POS.Salon.Views;

using Prinozo.POS.Salon.ViewModels;
using CommunityToolkit.Maui.Views;

public partial class UpdateDialog : ContentView
{
    private readonly UpdateDialogViewModel _viewModel;

    public UpdateDialog(UpdateDialogViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }

    public static Popup CreatePopup(UpdateDialogViewModel viewModel)
    {
        var dialog = new UpdateDialog(viewModel);

        var popup = new Popup
        {
            Content = dialog,
            Size = new Size(300, 200),
            Color = Colors.Transparent,
            CanBeDismissedByTappingOutsideOfPopup = false
        };
        // With outside taps disabled, closing goes through this captured popup, so each view model
        // should drive one popup.
        viewModel.CloseAction = () => popup.Close();
        return popup;
    }
}
