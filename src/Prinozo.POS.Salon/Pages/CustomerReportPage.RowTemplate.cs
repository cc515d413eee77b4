/*
 * Builds the row template for the customer report list, where each row is a six-column grid of
 * labels bound to a customer report item, with a thin line along the bottom. The template calls
 * AddCell once per column. AddCell and the bindings get their style and converters through
 * FindResource, which looks in the page's resources first and then in the application's.
 */
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Prinozo.POS.Salon.Pages;

public partial class CustomerReportPage : ContentPage
{
    /// <summary>
    /// The lambda runs each time a row is created, so every row gets its own grid, and resources
    /// are looked up at that moment.
    /// </summary>
    private DataTemplate CreateCustomerRowTemplate() => new DataTemplate(() =>
    {
        // The star widths divide the row in the ratio 2.5:1.5:1:1:1:1, so out of 8 parts the first
        // column gets 2.5, about 31 percent.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(2.5, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1.5, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star))
            },
            Padding = new Thickness(0, 10),
            BackgroundColor = Colors.Transparent
        };

        var separator = new BoxView
        {
            HeightRequest = 1,
            Color = Color.FromArgb("#444444"),
            VerticalOptions = LayoutOptions.End,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        // Spanning all six columns with End alignment stretches the line under the whole row; it
        // is added first so the labels draw over it.
        Grid.SetColumnSpan(separator, 6);
        grid.Children.Add(separator);

        AddCell(grid, 0, new Binding(nameof(CustomerReportDto.FullName)));
        AddCell(grid, 1, new Binding(nameof(CustomerReportDto.Phone),
            converter: (IValueConverter)FindResource("PhoneNumberConverter")));
        AddCell(grid, 2, new Binding(nameof(CustomerReportDto.BirthInfo)));
        // The converter runs before stringFormat, so the time is converted to local time before it
        // is shown as month/day/year.
        AddCell(grid, 3, new Binding(nameof(CustomerReportDto.LastVisit),
            converter: (IValueConverter)FindResource("UtcToLocalTimeConverter"),
            stringFormat: "{0:MM/dd/yyyy}"));
        AddCell(grid, 4, new Binding(nameof(CustomerReportDto.TotalVisits)), TextAlignment.End);
        AddCell(grid, 5, new Binding(nameof(CustomerReportDto.CurrentRewardPoints)), TextAlignment.End);

        return grid;
    });

    private void AddCell(Grid grid, int column, BindingBase binding, TextAlignment? alignment = null)
    {
        var label = new Label();
        Grid.SetColumn(label, column);
        label.SetBinding(Label.TextProperty, binding);
        label.Style = (Style)FindResource("TableCellStyle");
        // With no alignment given, the style's alignment is kept.
        if (alignment.HasValue)
            label.HorizontalTextAlignment = alignment.Value;
        grid.Children.Add(label);
    }

    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Returns null when there is no current application or neither dictionary has the key.
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}
