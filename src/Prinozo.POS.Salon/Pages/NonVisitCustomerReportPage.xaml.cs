/*
 * Builds the non-visit customer report screen in code: a top section of error text, period picker,
 * search, action buttons, totals and sortable column headers, then the customer list, then the
 * paging bar from the other part of this class. The page sets no BindingContext until the
 * constructor has built the tree, and every binding is a string path resolved against that view
 * model. Tapping a header sends its key to SortCommand, and the arrows beside it follow indexer
 * entries for that same key.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Prinozo.POS.Salon.Converters;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Extensions.Logging;
using System;

namespace Prinozo.POS.Salon.Pages;

/// <summary>
/// Non-Visit Customer Report Page
/// </summary>
public partial class NonVisitCustomerReportPage : ContentPage
{
    public NonVisitCustomerReportPage(NonVisitCustomerReportViewModel viewModel)
    {
        InitializeComponent();
        // Set after the controls are built, so every string-path binding resolves against this
        // view model at once.
        BindingContext = viewModel;
    }

    private void InitializeComponent()
    {
        var errorLabel = new Label { TextColor = Colors.Red };
        errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
        errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ErrorMessage", converter: new IsStringNotNullOrEmptyConverter()));

        var periodPicker = new Picker { Title = "Period" };
        periodPicker.SetBinding(Picker.ItemsSourceProperty, "PeriodOptions");
        periodPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedPeriodIndex");

        var searchBar = new SearchBar { Placeholder = "Search customers" };
        searchBar.SetBinding(SearchBar.TextProperty, "SearchText");
        searchBar.SetBinding(SearchBar.SearchCommandProperty, "FilterBySearchTextCommand");
        searchBar.SetBinding(SearchBar.SearchCommandParameterProperty, "SearchText");

        var searchButton = new Button { Text = "Search" };
        searchButton.SetBinding(Button.CommandProperty, "FilterBySearchTextCommand");
        searchButton.SetBinding(Button.CommandParameterProperty, "SearchText");

        var loadButton = new Button { Text = "Load" };
        loadButton.SetBinding(Button.CommandProperty, "LoadDataCommand");

        var busyIndicator = new ActivityIndicator();
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");

        var exportButton = new Button { Text = "Export CSV" };
        exportButton.SetBinding(Button.CommandProperty, "ExportCsvCommand");
        exportButton.SetBinding(VisualElement.IsEnabledProperty, "CanExport");

        var totalCustomersLabel = new Label();
        totalCustomersLabel.SetBinding(Label.TextProperty, new Binding("TotalCustomers", stringFormat: "Customers: {0}"));

        var averageDaysLabel = new Label();
        averageDaysLabel.SetBinding(Label.TextProperty, new Binding("AverageDaysSinceLastVisit", stringFormat: "Avg. days since last visit: {0}"));

        var totalPurchaseLabel = new Label();
        totalPurchaseLabel.SetBinding(Label.TextProperty, new Binding("TotalPurchaseAmount", stringFormat: "Total purchases: {0:C}"));

        var headerGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        headerGrid.Add(CreateSortHeader("Name", "FullName"), 0, 0);
        headerGrid.Add(CreateSortHeader("Phone", "Phone"), 1, 0);
        headerGrid.Add(CreateSortHeader("Last Visit", "LastVisit"), 2, 0);
        headerGrid.Add(CreateSortHeader("Days", "DaysSinceLastVisit"), 3, 0);
        headerGrid.Add(CreateSortHeader("Visits", "TotalVisits"), 4, 0);
        headerGrid.Add(CreateSortHeader("Points", "CurrentRewardPoints"), 5, 0);

        var customersView = new CollectionView { SelectionMode = SelectionMode.Single };
        customersView.SetBinding(ItemsView.ItemsSourceProperty, "Customers");
        customersView.ItemTemplate = new DataTemplate(CreateCustomerRow);
        customersView.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, "ViewCustomerDetailsCommand");
        customersView.SetBinding(SelectableItemsView.SelectionChangedCommandParameterProperty, new Binding("SelectedItem", source: customersView));

        var previousPageButton = new Button { Text = "Previous" };
        previousPageButton.SetBinding(Button.CommandProperty, "PreviousPageCommand");

        var topSection = new VerticalStackLayout
        {
            Spacing = 8,
            Children =
            {
                errorLabel,
                periodPicker,
                searchBar,
                new HorizontalStackLayout { Spacing = 8, Children = { searchButton, loadButton, exportButton, busyIndicator } },
                totalCustomersLabel,
                averageDaysLabel,
                totalPurchaseLabel,
                headerGrid
            }
        };

        var rootGrid = new Grid
        {
            Padding = 10,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        rootGrid.Add(topSection, 0, 0);
        rootGrid.Add(customersView, 0, 1);
        rootGrid.Add(BuildPagingBar(), 0, 2);

        Content = rootGrid;
    }

    /// <summary>One row under the six headers, in their order.</summary>
    private static object CreateCustomerRow()
    {
        var row = new Grid { Padding = new Thickness(0, 10) };
        // These paths must keep the same order and count as the six header columns, since both
        // grids use equal star widths and cell i lines up under header i.
        string[] paths = { "FullName", "Phone", "LastVisit", "DaysSinceLastVisit", "TotalVisits", "CurrentRewardPoints" };
        for (var i = 0; i < paths.Length; i++)
        {
            row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            var cell = new Label();
            // Index 2 is LastVisit, which is converted from UTC to local time and shown as a date
            // only.
            cell.SetBinding(Label.TextProperty, i == 2 ? new Binding(paths[i], converter: new UtcToLocalTimeConverter(), stringFormat: "{0:MM/dd/yyyy}") : new Binding(paths[i]));
            row.Add(cell, i, 0);
        }
        return row;
    }

    private static View CreateSortHeader(string title, string key)
    {
        var ascendingLabel = new Label { Text = "▲" };
        // The key must match an indexer key on the view model's SortedAscending and
        // SortedDescending; an unknown key leaves the arrow binding unresolved, so the arrow stays
        // at its default visibility.
        ascendingLabel.SetBinding(VisualElement.IsVisibleProperty, $"SortedAscending[{key}]");

        var descendingLabel = new Label { Text = "▼" };
        descendingLabel.SetBinding(VisualElement.IsVisibleProperty, $"SortedDescending[{key}]");

        var header = new HorizontalStackLayout
        {
            Spacing = 2,
            Children =
            {
                new Label { Text = title, FontAttributes = FontAttributes.Bold },
                ascendingLabel,
                descendingLabel
            }
        };
        // The key becomes SortCommand's parameter, so tapping "Days" sends "DaysSinceLastVisit".
        var tap = new TapGestureRecognizer { CommandParameter = key };
        tap.SetBinding(TapGestureRecognizer.CommandProperty, "SortCommand");
        header.GestureRecognizers.Add(tap);
        return header;
    }
}
