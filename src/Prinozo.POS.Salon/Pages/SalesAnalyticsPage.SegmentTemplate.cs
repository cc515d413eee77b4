/*
 * Builds the row template for a customer-segment list: each item becomes a dark three-column grid
 * showing its SegmentName, CustomerCount and AverageSpend.
 */
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;
using Prinozo.DataModels;
using Microsoft.Maui.Controls.Shapes;
using Microcharts;
using SkiaSharp;

namespace Prinozo.POS.Salon.Pages;

public partial class SalesAnalyticsPage : ContentPage
{
    /// <summary>
    /// Being static, one template serves every page instance, while the lambda runs for each
    /// displayed row and gives it fresh controls.
    /// </summary>
    private static readonly DataTemplate SegmentTemplate = new DataTemplate(() =>
    {
        // The name column takes whatever width remains, and the count and spend columns stay fixed
        // at 40 and 60 units.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(40) },
                new ColumnDefinition { Width = new GridLength(60) }
            },
            Padding = new Thickness(8, 4),
            BackgroundColor = Color.FromArgb("#333333")
        };

        var nameLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 12,
            TextColor = Colors.White
        };
        nameLabel.SetBinding(Label.TextProperty, "SegmentName");
        Grid.SetColumn(nameLabel, 0);

        var countLabel = new Label
        {
            FontSize = 12,
            TextColor = Color.FromArgb("#6F42C1")
        };
        countLabel.SetBinding(Label.TextProperty, "CustomerCount");
        Grid.SetColumn(countLabel, 1);

        var spendLabel = new Label
        {
            FontSize = 11,
            TextColor = Colors.White
        };
        // N0 rounds to whole units with group separators under the current culture, e.g. 1234.6
        // shows as "$1,235".
        spendLabel.SetBinding(Label.TextProperty, new Binding("AverageSpend", stringFormat: "${0:N0}"));
        Grid.SetColumn(spendLabel, 2);

        grid.Children.Add(nameLabel);
        grid.Children.Add(countLabel);
        grid.Children.Add(spendLabel);

        return grid;
    });
}
