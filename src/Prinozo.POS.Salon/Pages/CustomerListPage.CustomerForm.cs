/*
 * Drives the customer add and edit form on the customer list page. The shared CRM customers view
 * model is the binding context and the route to the customer service. Both open handlers set the
 * view model's editing state and selected customer, fill the form controls and show the detail
 * panel. The save handler then reads that state to choose between update and add. Birth dates
 * travel as an MMddyyyyHHmmss string, and picker indexes are read directly as month and day
 * numbers.
 */
using Prinozo.DataModels;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.ViewModels;
using System.Collections.ObjectModel;
using CustomerPreferences = Prinozo.DataModels.Enums.CustomerPreferences;

namespace Prinozo.POS.Salon.Pages;

public partial class CustomerListPage : ContentPage
{
    /// <summary>
    /// IsEditing and SelectedCustomerId on this view model carry the form mode from the open
    /// handlers to OnSaveCustomerClicked.
    /// </summary>
    private CrmCustomersViewModel _viewModel;

    // Collections for pickers
    public ObservableCollection<ComboBoxItem> GenderOptions { get; set; } = new ObservableCollection<ComboBoxItem>
    {
        new ComboBoxItem { ValueMember = "Male", DisplayMember = "Male" },
        new ComboBoxItem { ValueMember = "Female", DisplayMember = "Female" }
    };

    public ObservableCollection<ComboBoxItem> DaysOfMonth { get; set; } = new ObservableCollection<ComboBoxItem>();
    public ObservableCollection<ComboBoxItem> MonthsOfYear { get; set; } = new ObservableCollection<ComboBoxItem>();

    public CustomerListPage()
    {
        InitializeComponent();

        _viewModel = ViewModelLocator.Get<CrmCustomersViewModel>();
        BindingContext = _viewModel;

        // Initialize month and day pickers
        MonthsOfYear = _viewModel.InitializeMonths();

        // Default to current month + 12 days
        SetDefaultBirthMonthAndDay();
    }

    /// <summary>
    /// Selects the current month and the day twelve days ahead. The day list starts with a blank
    /// item at index 0, so index i is day i. Example: on June 5 the target is June 17, month index
    /// 6 is chosen, 30 days plus the blank give 31 items, and index 17 selects day 17. If the month
    /// picker has too few items, nothing is set.
    /// </summary>
    private void SetDefaultBirthMonthAndDay()
    {
        DateTime now = DateTime.Today;
        DateTime next12Days = now.AddDays(12);

        // Default to current month and day + 12
        if (BirthMonthPicker.Items.Count > now.Month)
        {
            BirthMonthPicker.SelectedIndex = now.Month;

            // Calculate days for the selected month
            int daysInMonth = DateTime.DaysInMonth(now.Year, next12Days.Month);
            // Cleared first so that repeated calls from both open handlers rebuild the list rather
            // than append to it.
            DaysOfMonth.Clear();

            // Add empty option first
            DaysOfMonth.Add(new ComboBoxItem { ValueMember = null, DisplayMember = "" });

            // Add all days
            for (int i = 1; i <= daysInMonth; i++)
            {
                DaysOfMonth.Add(new ComboBoxItem { ValueMember = i, DisplayMember = i.ToString() });
            }

            BirthDayPicker.ItemsSource = DaysOfMonth;

            // Set day to +12 days
            if (BirthDayPicker.Items.Count > next12Days.Day)
            {
                BirthDayPicker.SelectedIndex = next12Days.Day;
            }
        }
    }

    /// <summary>
    /// SelectedCustomerId 0 and IsEditing false put the form in add mode, so saving calls
    /// AddCustomerAsync with a zero id.
    /// </summary>
    private async void OnNewCustomerClicked(object sender, EventArgs e)
    {
        _viewModel.IsEditing = false;
        _viewModel.SelectedCustomerId = 0;
        _viewModel.SelectedCustomer = null;

        // Reset form
        FirstNameEntry.Text = string.Empty;
        LastNameEntry.Text = string.Empty;
        MiddleNameEntry.Text = string.Empty;
        CountryCodeEntry.Text = "+63"; // Default for Philippines
        PhoneNumberEntry.Text = string.Empty;
        RemarkEditor.Text = string.Empty;
        GenderPicker.SelectedIndex = -1;
        SetDefaultBirthMonthAndDay();

        // Clear preferences
        foreach (var item in PreferenceCollectionView.ItemsSource.Cast<ComboBoxItem>())
        {
            item.Chosen = false;
        }

        // Show details view
        DetailPanel.IsVisible = true;
        CustomerScrollView.Scale = 0.8;
        CustomerScrollView.IsVisible = true;
    }

    private async void OnAddEditClicked(object sender, EventArgs e)
    {
        var button = (Button)sender;
        // The tapped button's BindingContext is its list row, so the cast requires that row to be
        // a CustomerReportDto.
        var customer = (CustomerReportDto)button.BindingContext;

        _viewModel.IsEditing = true;
        _viewModel.SelectedCustomerId = customer.CustomerId;
        _viewModel.SelectedCustomer = customer;

        // Populate form with customer data
        FirstNameEntry.Text = customer.FirstName;
        LastNameEntry.Text = customer.LastName;
        MiddleNameEntry.Text = customer.MiddleName;

        // Set country code and phone number (default country code if not specified)
        CountryCodeEntry.Text = string.IsNullOrEmpty(customer.CountryCode) ? "+63" : customer.CountryCode;
        PhoneNumberEntry.Text = customer.Phone;

        // Parse birth info
        if (!string.IsNullOrEmpty(customer.BirthInfo))
        {
            // BirthInfo must match this exact layout, the one OnSaveCustomerClicked writes. Month
            // and day then serve directly as picker indexes, so "0317…" selects indexes 3 and 17.
            DateTime birthDateTime = DateTime.ParseExact(customer.BirthInfo, "MMddyyyyHHmmss", null);
            BirthMonthPicker.SelectedIndex = birthDateTime.Month;
            BirthDayPicker.SelectedIndex = birthDateTime.Day;
        }
        else
        {
            SetDefaultBirthMonthAndDay();
        }

        // Set gender
        if (customer.Gender?.ToLower() == "male")
        {
            // Indexes follow the GenderOptions order, Male then Female. Comparing after ToLower
            // accepts any casing, and any other value or null clears the selection.
            GenderPicker.SelectedIndex = 0;
        }
        else if (customer.Gender?.ToLower() == "female")
        {
            GenderPicker.SelectedIndex = 1;
        }
        else
        {
            GenderPicker.SelectedIndex = -1;
        }

        RemarkEditor.Text = customer.Remark;

        // Set preferences: those saved with the customer are chosen
        var saved = (await _viewModel.CustomerService.GetCustomerByIdAsync(customer.CustomerId))?.Preferences;
        // A preference is chosen when its DisplayMember equals a saved PreferenceValue. A customer
        // that isn't found or a null list leaves every preference unchosen.
        foreach (var pref in _viewModel.Preferences)
        {
            pref.Chosen = saved?.Any(p => p.PreferenceValue == pref.DisplayMember) == true;
        }

        // Show details view
        DetailPanel.IsVisible = true;
        CustomerScrollView.Scale = 0.8;
        CustomerScrollView.IsVisible = true;
    }

    private async void OnSaveCustomerClicked(object sender, EventArgs e)
    {
        // Validate required fields
        if (string.IsNullOrWhiteSpace(FirstNameEntry.Text))
        {
            await DisplayAlert("Validation Error", "First Name is required.", "OK");
            return;
        }

        if (string.IsNullOrWhiteSpace(LastNameEntry.Text))
        {
            await DisplayAlert("Validation Error", "Last Name is required.", "OK");
            return;
        }

        // Build birth info if month and day are selected
        string birthInfo = null;
        // Birth info is stored only when both pickers have a selection; otherwise it stays null.
        // Example: month index 3 and day index 7 give "0307", then the current year and "120000".
        // So the stored year is the save year, not a birth year.
        if (BirthMonthPicker.SelectedIndex >= 0 && BirthDayPicker.SelectedIndex >= 0)
        {
            DateTime now = DateTime.Today;
            string month = ((int)BirthMonthPicker.SelectedIndex).ToString().PadLeft(2, '0');
            string day = ((int)BirthDayPicker.SelectedIndex).ToString().PadLeft(2, '0');
            birthInfo = $"{month}{day}{now.Year}120000";
        }

        // In edit mode both Id and CustomerId carry the selected id, and a new customer sends 0
        // for both. If no gender is selected, the value falls back to "Male". Each chosen
        // preference is sent as an Allergy entry keyed by its display text.
        var customerForSave = new CustomerDto
        {
            Id = _viewModel.IsEditing ? _viewModel.SelectedCustomerId : 0,
            CustomerId = _viewModel.IsEditing ? _viewModel.SelectedCustomerId : 0,
            FirstName = FirstNameEntry.Text.Trim(),
            LastName = LastNameEntry.Text.Trim(),
            MiddleName = MiddleNameEntry.Text?.Trim(),
            CountryCode = CountryCodeEntry.Text?.Trim() ?? "+63", // Default for Philippines
            PhoneNumber = PhoneNumberEntry.Text?.Trim(),
            BirthInfo = birthInfo,
            Gender = GenderPicker.SelectedItem?.ToString() ?? "Male",
            Remark = RemarkEditor.Text?.Trim(),
            Preferences = _viewModel.Preferences.Where(p => p.Chosen)
                .Select(p => new CustomerPreferencesDto
                {
                    PreferenceValue = p.DisplayMember,
                    PreferenceType = CustomerPreferences.Allergy
                }).ToList()
        };

        bool success;
        if (_viewModel.IsEditing)
        {
            success = await _viewModel.CustomerService.UpdateCustomerAsync(customerForSave);
        }
        else
        {
            success = await _viewModel.CustomerService.AddCustomerAsync(customerForSave);
        }

        if (success)
        {
            await DisplayAlert("Success", "Customer saved successfully.", "OK");
            // Reloading the list after a successful save shows the new or edited row. On failure
            // the form stays open with its entries so the user can try again.
            await _viewModel.ExecuteLoadCustomersCommand();
            DetailPanel.IsVisible = true;
            CustomerScrollView.IsVisible = false;
        }
        else
        {
            await DisplayAlert("Error", "Failed to save customer. Please try again.", "OK");
        }
    }
}
