/*
 * Builds the view for one service revenue row in code: a dark two-column grid whose labels bind to
 * a ServiceMetrics item's name and revenue.
 */
using Prinozo.POS.Salon.Models;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Prinozo.POS.Salon.Pages;

public partial class SalesAnalyticsPage : ContentPage {
    internal sealed class ServiceRevenueRowTemplate {
        internal object LoadDataTemplate() {
            var serviceNameLabel = new Label();
            var revenueLabel = new Label();
            var root = new Grid();
            // The star column gives the name all the width left after the fixed 60-unit revenue
            // column.
            root.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(60)));
            root.Padding = new Thickness(8, 4);
            root.BackgroundColor = new Color(0.2f, 0.2f, 0.2f, 1f);

            Grid.SetColumn(serviceNameLabel, 0);
            // The typed binding reads ServiceName from the row's ServiceMetrics binding context.
            serviceNameLabel.SetBinding(Label.TextProperty, static (ServiceMetrics m) => m.ServiceName);
            serviceNameLabel.FontAttributes = FontAttributes.Bold;
            serviceNameLabel.FontSize = 12;
            serviceNameLabel.TextColor = Colors.White;
            root.Children.Add(serviceNameLabel);

            Grid.SetColumn(revenueLabel, 1);
            // N0 rounds to a whole number with group separators, so under en-US, 1234.5 shows as
            // "$1,235".
            revenueLabel.SetBinding(Label.TextProperty, static (ServiceMetrics m) => m.Revenue, stringFormat: "${0:N0}");
            revenueLabel.FontSize = 12;
            revenueLabel.TextColor = new Color(0.8627451f, 0.20784314f, 0.27058825f, 1f);
            root.Children.Add(revenueLabel);

            // Every call builds new labels and a new grid, so rows never share view instances.
            return root;
        }
    }
}
