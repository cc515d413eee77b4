/*
 * Links the partial CustomerReportPage class to its XAML file path and nests an empty private
 * ReportScope class.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Prinozo.POS.Salon.Pages;

[XamlFilePath("Pages\\CustomerReportPage.xaml")]
public partial class CustomerReportPage : ContentPage
{
    private sealed class ReportScope
    {
        public ReportScope()
        {
        }
    }
}
