namespace Prinozo.POS.Salon.Pages;

/// <summary>
/// AI Analytics Dashboard Page
/// </summary>
public partial class AIAnalyticsDashboardPage
{
    private sealed partial class HelperState
    {
        /// <summary>
        /// Empty body, so creating a HelperState runs no setup logic here.
        /// </summary>
        public HelperState()
        {
        }
    }
}
