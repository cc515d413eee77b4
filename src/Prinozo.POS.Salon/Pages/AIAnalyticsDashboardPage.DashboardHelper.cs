/*
 * Declares a private sealed helper type nested inside the dashboard page, so only the page's own
 * code can create or use it.
 */
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.Services.AI;
using Prinozo.POS.Salon.Models.AI;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Shapes;

namespace Prinozo.POS.Salon.Pages
{
    public partial class AIAnalyticsDashboardPage : ContentPage
    {
        private sealed partial class DashboardHelper
        {
            /// <summary>
            /// Takes no arguments and runs no setup of its own.
            /// </summary>
            public DashboardHelper()
            {
            }
        }
    }
}
