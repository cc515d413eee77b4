using CommunityToolkit.Maui.Views;

namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// Service that provides navigation capabilities throughout the application
    /// </summary>
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Gets the currently displayed page from the Shell
        /// </summary>
        public Page CurrentPage => Shell.Current?.CurrentPage;

        /// <summary>
        /// Stores reference to the currently displayed popup
        /// </summary>
        private Popup? _currentPopup;

        /// <summary>
        /// Navigates to a specified route
        /// </summary>
        /// <param name="route">The route to navigate to</param>
        /// <param name="animate">Whether to animate the navigation</param>
        public async Task NavigateToAsync(string route, bool animate = true)
        {
            // An empty or null route returns without navigating and without throwing, so callers
            // get no sign that nothing happened.
            if (string.IsNullOrEmpty(route))
                return;

            try
            {
                // Ensure the route starts with a slash for absolute navigation
                string formattedRoute = EnsureProperRouteFormat(route);
                
                // Simple navigation using Shell
                await Shell.Current.GoToAsync((ShellNavigationState)formattedRoute, animate);
            }
            catch (Exception ex)
            {
                // The message is logged and the exception is rethrown with its original stack, so
                // callers still see the failure.
                Console.WriteLine($"Navigation error: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Navigates to a specified route with parameters
        /// </summary>
        /// <param name="route">The route to navigate to</param>
        /// <param name="parameters">The parameters to pass</param>
        public async Task NavigateToAsync(string route, Dictionary<string, object> parameters)
        {
            // A null parameter dictionary skips navigation entirely rather than navigating without
            // data.
            if (string.IsNullOrEmpty(route) || parameters == null)
                return;

            try
            {
                // Ensure the route starts with a slash for absolute navigation
                string formattedRoute = EnsureProperRouteFormat(route);
                
                // Simple navigation using Shell
                await Shell.Current.GoToAsync((ShellNavigationState)formattedRoute, parameters);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Navigation error: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Navigates back to the previous page
        /// </summary>
        public async Task GoBackAsync(bool animate = true)
        {
            // ".." pops one page from the current Shell navigation stack.
            await Shell.Current.GoToAsync("..", animate);
        }

        /// <summary>
        /// Navigates back to the previous page with parameters
        /// </summary>
        /// <param name="parameters">The parameters to pass</param>
        public async Task GoBackAsync(Dictionary<string, object> parameters)
        {
            // The parameters go to the page being returned to.
            await Shell.Current.GoToAsync("..", parameters);
        }

        /// <summary>
        /// Navigates back to the main application page
        /// </summary>
        public async Task GoBackToRootAsync(bool animate = true)
        {
            try
            {
                // Get the current tab route
                string tabRoute = "///";
                
                // If there's a current route, try to preserve the tab structure
                if (Shell.Current.CurrentItem?.CurrentItem?.Route != null)
                {
                    // The current section's route is kept so the reset lands on the same tab's
                    // start. For example, a route of "orders" gives "///orders". Without a route
                    // the target is "///" alone.
                    tabRoute = "///" + Shell.Current.CurrentItem.CurrentItem.Route;
                }
                
                // Navigate to the tab root
                await Shell.Current.GoToAsync((ShellNavigationState)tabRoute, animate);
            }
            catch (Exception ex)
            {
                // On failure this falls back to popping the current stack to its root. An
                // exception from the fallback is not caught here.
                Console.WriteLine($"Navigation error in GoBackToRootAsync: {ex.Message}");
                
                // If there's an error, try a more direct approach
                await Shell.Current.Navigation.PopToRootAsync(animate);
            }
        }

        /// <summary>
        /// Shows a popup page
        /// </summary>
        public async Task ShowPopUpAsync(Popup popupPage)
        {
            // With no window, the popup is not shown and the tracked popup is left unchanged.
            if (Application.Current?.Windows != null && Application.Current.Windows.Count > 0)
            {
                // Only the first window is used as the host page.
                var currentPage = Application.Current.Windows[0].Page;
                
                if (currentPage != null)
                {
                    // Store reference to the popup
                    _currentPopup = popupPage;
                    
                    // Then show the popup using CommunityToolkit.Maui
                    await currentPage.ShowPopupAsync(popupPage);
                }
            }
        }

        /// <summary>
        /// Closes the current popup
        /// </summary>
        public async Task ClosePopupAsync()
        {
            // Only the most recently shown popup is tracked. A popup closed some other way still
            // stays referenced here.
            if (_currentPopup != null)
            {
                await _currentPopup.CloseAsync();
                // Cleared after closing so a repeated call does nothing. If CloseAsync throws, the
                // reference is kept.
                _currentPopup = null;
            }
        }

        /// <summary>
        /// Gets the current route
        /// </summary>
        /// <returns>The current route</returns>
        public string GetRoute()
        {
            return Shell.Current?.CurrentState.Location.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Ensures the route is in the proper format for absolute navigation
        /// </summary>
        private string EnsureProperRouteFormat(string route)
        {
            // If it's a relative path, leave it as is
            if (route == ".." || route.StartsWith("../"))
                return route;
                
            // If the route already starts with a slash, it's already in absolute format
            if (route.StartsWith("///"))
                return route;
                
            // If the route starts with "//", leave it as is
            if (route.StartsWith("//"))
                return route;
                
            // If the route starts with a single slash, it's likely intended as absolute
            if (route.StartsWith("/"))
                return route;
                
            // For routes that look like they're meant to be absolute but don't have slashes
            if (route.Contains("/") && !route.StartsWith("/"))
                return "/" + route;
                
            // A plain name with no slash, such as "details", passes through unchanged, while
            // "orders/details" becomes "/orders/details" above.
            return route;
        }
    }
} 
