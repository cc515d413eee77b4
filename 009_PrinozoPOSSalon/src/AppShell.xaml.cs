using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon;

public partial class AppShell : Shell
{
    public AppShell(ShellViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
