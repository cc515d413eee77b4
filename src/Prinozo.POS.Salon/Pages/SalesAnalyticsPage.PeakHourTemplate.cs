/*
 * Builds the per-item row template for a peak-hour list: a dark three-column grid showing the
 * hour, the revenue and an order count. The hour is formatted by a converter looked up first in
 * page resources, then in application resources.
 */
namespace Prinozo.POS.Salon.Pages;

public partial class SalesAnalyticsPage : ContentPage
{
    private DataTemplate CreatePeakHourTemplate()
    {
        // The factory runs once per realized item, so each row gets its own grid and labels, bound
        // to that item's Hour, Revenue and AppointmentCount.
        return new DataTemplate(() =>
        {
            var mainGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(80) },
                    new ColumnDefinition { Width = new GridLength(80) }
                },
                Padding = new Thickness(8, 4),
                BackgroundColor = Color.FromRgba(51, 51, 51, 255)
            };

            var hourLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                TextColor = Colors.White
            };
            Grid.SetColumn(hourLabel, 0);
            // If no converter is found, the binding gets null and shows Hour unconverted.
            hourLabel.SetBinding(Label.TextProperty, new Binding("Hour", converter: FindConverter("HourToTimeConverter")));

            var revenueLabel = new Label
            {
                FontSize = 12,
                TextColor = Color.FromRgba(40, 167, 69, 255)
            };
            Grid.SetColumn(revenueLabel, 1);
            // N0 rounds to a whole number with group separators, so 1234.5 shows as "$1,235" in
            // en-US.
            revenueLabel.SetBinding(Label.TextProperty, new Binding("Revenue", stringFormat: "${0:N0}"));

            var countLabel = new Label
            {
                FontSize = 11,
                TextColor = Colors.White
            };
            Grid.SetColumn(countLabel, 2);
            countLabel.SetBinding(Label.TextProperty, new Binding("AppointmentCount", stringFormat: "{0} orders"));

            mainGrid.Children.Add(hourLabel);
            mainGrid.Children.Add(revenueLabel);
            mainGrid.Children.Add(countLabel);

            return mainGrid;
        });
    }

    /// <summary>
    /// A key found in the page wins even if its value isn't a converter, which then yields null
    /// without checking the application.
    /// </summary>
    private IValueConverter? FindConverter(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value as IValueConverter;

        // The comparison with true is needed because a null Application.Current makes the
        // expression a null bool.
        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
            return value as IValueConverter;

        return null;
    }
}
