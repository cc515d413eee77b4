/*
 * Code-behind for an order page: it makes the injected OrderViewModel the binding context, asks it
 * to load data each time the page appears, and forwards phone-entry edits and phone-suggestion
 * picks to the view model's commands. Phone text of ten or more characters starts a customer
 * lookup, while shorter text clears the customer name field. A selection and a tap on a suggestion
 * both pass the chosen number to the same command, with a brief highlight. Exceptions in these
 * handlers are caught and written to the console.
 */
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages
{
    public partial class OrderPage
    {
        private readonly OrderViewModel _viewModel;
        public OrderPage(OrderViewModel viewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, because OrderItemsView only exists once the XAML has
            // loaded.
            OrderItemsView.ItemTemplate = new DataTemplate(new OrderItemTemplate().LoadDataTemplate);
            _viewModel = viewModel;
            BindingContext = _viewModel;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so returning to the page reloads data; the page
            // itself is passed as the command parameter.
            _viewModel.LoadDataCommand.Execute(this);
        }

        private void PhoneEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                try
                {
                    // For example, nine digits clears the name, and typing a tenth triggers the
                    // lookup; the else-if is the exact complement, so one branch always runs.
                    if (!string.IsNullOrEmpty(e.NewTextValue) && e.NewTextValue.Length >= 10)
                    {
                        _viewModel.CustomerPhoneTextChangedCommand.Execute(e.NewTextValue);
                    }else if (string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue.Length < 10)
                    {
                        customerNameEntry.Text = string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine($"Error executing CustomerPhoneTextChangedCommand: {ex.Message}");
                }
            }
        }

        private void PhoneSuggestion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModel != null && e.CurrentSelection.Count > 0)
            {
                try
                {
                    var phoneNumber = e.CurrentSelection[0] as string;
                    
                    if (!string.IsNullOrEmpty(phoneNumber))
                    {
                        // The highlight applies only when the sender is a Grid; otherwise only the
                        // command runs.
                        var grid = (sender as Grid);
                        if (grid != null)
                        {
                            grid.BackgroundColor = Color.FromArgb("#424242");
                        }
                        
                        _viewModel.SelectPhoneNumberSuggestionCommand.Execute(phoneNumber);
                    }
                    
                    var collectionView = sender as CollectionView;
                    if (collectionView != null)
                    {
                        // Clearing the selection lets the same number be chosen again; the
                        // resulting empty-selection event is skipped by the Count check above.
                        collectionView.SelectedItem = null;
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine($"Error in phone suggestion selection: {ex.Message}");
                }
            }
        }

        private void PhoneSuggestion_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                if (_viewModel != null)
                {
                    var phoneNumber = e.Parameter as string;
                    if (phoneNumber != null)
                    {
                        var frame = (sender as Frame);
                        if (frame != null)
                        {
                            frame.BackgroundColor = Color.FromArgb("#424242");
                            // The dispatched reset is not awaited, so the command runs at once
                            // while the frame flashes for about 100 ms.
                            Dispatcher.DispatchAsync(async () => {
                                await Task.Delay(100);
                                frame.BackgroundColor = Color.FromArgb("#00000000");
                            });
                        }
                        
                        _viewModel.SelectPhoneNumberSuggestionCommand.Execute(phoneNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Error in phone suggestion tap: {ex.Message}");
            }
        }

    }
}
