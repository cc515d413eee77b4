/*
 * Builds the customer list page entirely in code as a three-row grid: a tappable sort header, a
 * scrolling list of customers and a pager, with a busy spinner laid over all three rows. Every
 * control binds to CustomerListViewModel members, so property values such as SortBy,
 * SortAscending, IsBusy and PageInfo drive what is shown. Taps go to that view model's commands:
 * header taps send their sort key, row taps send the tapped customer, and the pager buttons page
 * back and forth. The bindings resolve against whatever BindingContext the page holds, so nothing
 * updates until a CustomerListViewModel is in place.
 */
using CommunityToolkit.Maui.Views;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Controls;
using Prinozo.POS.Salon.GlobalHelper;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui.Controls;

namespace Prinozo.POS.Salon.Pages;

public partial class CustomerListPage : ContentPage
{
    public CustomerListPage()
    {
        // The layout is built before any binding context is touched; the bindings attach now and
        // resolve whenever a context arrives.
        Content = BuildLayout();
        CustomerListViewModel? viewModel = BindingContext as CustomerListViewModel;
        this.BindingContext = viewModel;
    }

    private View BuildLayout()
    {
        // The Auto rows let the header and pager take only the height they need, and the Star row
        // gives the list all remaining space.
        var root = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto))
        };

        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star))
        };
        // Title and sort key match here, but only the key matters to the view model: it is
        // compared with SortBy and sent to SortDataCommand.
        var nameHeader = CreateSortHeader("Name", "Name");
        var phoneHeader = CreateSortHeader("Phone", "Phone");
        Grid.SetColumn(nameHeader, 0);
        Grid.SetColumn(phoneHeader, 1);
        header.Children.Add(nameHeader);
        header.Children.Add(phoneHeader);
        Grid.SetRow(header, 0);
        root.Children.Add(header);

        var customerList = new CollectionView
        {
            ItemTemplate = new DataTemplate(CreateCustomerRow)
        };
        customerList.SetBinding(ItemsView.ItemsSourceProperty, static (CustomerListViewModel vm) => vm.Customers);
        Grid.SetRow(customerList, 1);
        root.Children.Add(customerList);

        var pager = CreatePager();
        Grid.SetRow(pager, 2);
        root.Children.Add(pager);

        // Added last and spanning all three rows, so it draws on top of the header, list and pager
        // while IsBusy is true.
        var busyIndicator = new ActivityIndicator
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, static (CustomerListViewModel vm) => vm.IsBusy);
        busyIndicator.SetBinding(IsVisibleProperty, static (CustomerListViewModel vm) => vm.IsBusy);
        Grid.SetRowSpan(busyIndicator, 3);
        root.Children.Add(busyIndicator);

        return root;
    }

    private static View CreateSortHeader(string title, string sortKey)
    {
        var titleLabel = new Label
        {
            Text = title,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center
        };

        // Starts hidden and shows ▼, the text used when SortAscending is false.
        var arrowLabel = new Label
        {
            Text = "▼",
            IsVisible = false,
            VerticalOptions = LayoutOptions.Center
        };

        // Reveals the arrow only on the header whose key equals SortBy; for example, SortBy
        // "Phone" shows it beside Phone and leaves Name bare.
        var activeTrigger = new DataTrigger(typeof(Label))
        {
            Binding = BindingBase.Create(static (CustomerListViewModel vm) => vm.SortBy),
            Value = sortKey
        };
        activeTrigger.Setters.Add(new Setter { Property = IsVisibleProperty, Value = true });
        arrowLabel.Triggers.Add(activeTrigger);

        // Works apart from the visibility trigger, so the text turns to ▲ on every header's arrow
        // whenever SortAscending is true, but only the visible one is seen.
        var ascendingTrigger = new DataTrigger(typeof(Label))
        {
            Binding = BindingBase.Create(static (CustomerListViewModel vm) => vm.SortAscending),
            Value = true
        };
        ascendingTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "▲" });
        arrowLabel.Triggers.Add(ascendingTrigger);

        var container = new HorizontalStackLayout
        {
            Spacing = 4,
            Padding = new Thickness(8)
        };
        container.Children.Add(titleLabel);
        container.Children.Add(arrowLabel);

        // The sort key is fixed per header and passed as the command parameter.
        var tap = new TapGestureRecognizer { CommandParameter = sortKey };
        tap.SetBinding(TapGestureRecognizer.CommandProperty, static (CustomerListViewModel vm) => vm.SortDataCommand);
        container.GestureRecognizers.Add(tap);

        return container;
    }

    /// <summary>
    /// Called by the DataTemplate for each row, so each row gets its own controls bound by path to
    /// that customer item's Name and Phone.
    /// </summary>
    private static object CreateCustomerRow()
    {
        var row = new Grid
        {
            Padding = new Thickness(8),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star))
        };

        var nameLabel = new Label();
        nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
        Grid.SetColumn(nameLabel, 0);
        row.Children.Add(nameLabel);

        var phoneLabel = new Label();
        phoneLabel.SetBinding(Label.TextProperty, new Binding("Phone"));
        Grid.SetColumn(phoneLabel, 1);
        row.Children.Add(phoneLabel);

        var tap = new TapGestureRecognizer();
        // A row's BindingContext is the customer item, so the command is found by walking up to
        // the nearest ancestor whose BindingContext is a CustomerListViewModel.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
            nameof(CustomerListViewModel.ViewCustomerDetailsCommand),
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerListViewModel))));
        // SelfPath passes the row's own BindingContext, the customer item, as the parameter.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(Binding.SelfPath));
        row.GestureRecognizers.Add(tap);

        return row;
    }

    private static View CreatePager()
    {
        // The Auto side columns fit the buttons, and the Star middle column holds the centred page
        // label.
        var pager = new Grid
        {
            Padding = new Thickness(8),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto))
        };

        var previousButton = new Button { Text = "Previous" };
        previousButton.SetBinding(Button.CommandProperty, static (CustomerListViewModel vm) => vm.PreviousPageCommand);
        // Enabled state follows HasPreviousPage; HasNextPage does the same for the Next button.
        previousButton.SetBinding(IsEnabledProperty, static (CustomerListViewModel vm) => vm.HasPreviousPage);
        Grid.SetColumn(previousButton, 0);
        pager.Children.Add(previousButton);

        var pageInfoLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        pageInfoLabel.SetBinding(Label.TextProperty, static (CustomerListViewModel vm) => vm.PageInfo);
        Grid.SetColumn(pageInfoLabel, 1);
        pager.Children.Add(pageInfoLabel);

        var nextButton = new Button { Text = "Next" };
        nextButton.SetBinding(Button.CommandProperty, static (CustomerListViewModel vm) => vm.NextPageCommand);
        nextButton.SetBinding(IsEnabledProperty, static (CustomerListViewModel vm) => vm.HasNextPage);
        Grid.SetColumn(nextButton, 2);
        pager.Children.Add(nextButton);

        return pager;
    }
}
