/*
 * Builds the report's paging bar, with previous and next buttons, a page label and a busy spinner,
 * all bound to a NonVisitCustomerReportViewModel that holds the paging state.
 */
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class NonVisitCustomerReportPage : ContentPage
{
    /// <summary>
    /// The bindings name no source, so they resolve against the BindingContext the returned view
    /// inherits, which must be the report view model.
    /// </summary>
    private View BuildPagingBar()
    {
        var previousButton = new Button { Text = "Previous" };
        // The cast exposes the command as ICommand, the type Button.CommandProperty takes.
        previousButton.SetBinding(Button.CommandProperty,
            static (NonVisitCustomerReportViewModel vm) => (System.Windows.Input.ICommand)vm.PreviousPageCommand);
        previousButton.SetBinding(IsEnabledProperty,
            static (NonVisitCustomerReportViewModel vm) => vm.HasPreviousPage);

        var pageInfoLabel = new Label { VerticalOptions = LayoutOptions.Center };
        pageInfoLabel.SetBinding(Label.TextProperty,
            static (NonVisitCustomerReportViewModel vm) => vm.PageInfo);

        var nextButton = new Button { Text = "Next" };
        nextButton.SetBinding(Button.CommandProperty,
            static (NonVisitCustomerReportViewModel vm) => (System.Windows.Input.ICommand)vm.NextPageCommand);
        nextButton.SetBinding(IsEnabledProperty,
            static (NonVisitCustomerReportViewModel vm) => vm.HasNextPage);

        var busyIndicator = new ActivityIndicator();
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty,
            static (NonVisitCustomerReportViewModel vm) => vm.IsBusy,
            mode: BindingMode.TwoWay);
        busyIndicator.SetBinding(IsVisibleProperty,
            static (NonVisitCustomerReportViewModel vm) => vm.IsBusy,
            mode: BindingMode.TwoWay);

        // Children appear left to right in this order.
        return new HorizontalStackLayout
        {
            Spacing = 8,
            HorizontalOptions = LayoutOptions.Center,
            Children = { previousButton, pageInfoLabel, nextButton, busyIndicator }
        };
    }
}
