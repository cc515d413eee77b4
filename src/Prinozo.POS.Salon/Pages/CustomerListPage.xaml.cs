/*
 * Code-behind for a customer list page. It resolves a CustomerListViewModel from the MAUI service
 * provider, copies the view model's error, info and export messages into its ErrorMessage
 * property, and runs LoadDataCommand each time the page appears. The sort buttons carry a column
 * key as their CommandParameter. A click updates SortBy and SortAscending, runs SortDataCommand,
 * then restyles the buttons. RefreshSortButtons is the shared step after loading and after each
 * click: it resets all five buttons, highlights the one matching SortBy, and adds an arrow to that
 * column's header label.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Core.Extensions;
using Prinozo.POS.Salon.Helpers;
using Prinozo.POS.Salon.ViewModels;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;
using Prinozo.POS.Salon.Interfaces;
using Prinozo.POS.Salon.Interfaces.DataStore;

namespace Prinozo.POS.Salon.Pages;

public partial class CustomerListPage : ContentPage
{
    public CustomerListPage()
    {
        InitializeComponent();

        // Bind the page's BindingContext to the ViewModel
        BindingContext = Handler?.MauiContext?.Services.GetService<CustomerListViewModel>() ?? Application.Current?.Handler?.MauiContext?.Services.GetService<CustomerListViewModel>();

        // If neither service provider yields a view model, BindingContext stays null, no events
        // are subscribed, and every handler below returns early.
        if (BindingContext is CustomerListViewModel viewModel)
        {
            // Subscribe to events
            viewModel.ErrorOccurred += OnErrorOccurred;
            viewModel.InfoOccurred += OnInfoOccurred;
            viewModel.ExportCompleted += OnExportCompleted;
        }
    }

    // When page gets focus
    protected override async void OnAppearing()
    {
        base.OnAppearing();

         // List pages need loaded on appearing (as per docs)
         if (BindingContext is CustomerListViewModel viewModel && viewModel.LoadDataCommand?.CanExecute(null) == true)
         {
            // So you can start with activity indicator showing
            viewModel.IsBusy = true;

            // Awaited before RefreshSortButtons, so the highlight reflects whatever SortBy and
            // SortAscending the load left behind.
            await viewModel.LoadDataCommand.ExecuteAsync(null);

            // Initialize UI
            RefreshSortButtons();
         }
    }

    private void OnErrorOccurred(object sender, string message)
    {
        if (BindingContext is CustomerListViewModel viewModel)
            viewModel.ErrorMessage = message;
    }

    /// <summary>
    /// Info messages share ErrorMessage with errors, so both appear in the same place.
    /// </summary>
    private void OnInfoOccurred(object sender, string message)
    {
        if (BindingContext is CustomerListViewModel viewModel)
            viewModel.ErrorMessage = message;
    }

    private void OnExportCompleted(object sender, string path)
    {
        if (BindingContext is not CustomerListViewModel viewModel)
            return;

        // The export path is shown through the same ErrorMessage property.
        viewModel.ErrorMessage = $"Exported to: {path}";
    }

    private void OnSortClicked(object sender, EventArgs e)
    {
        if (BindingContext is not CustomerListViewModel viewModel || sender is not Button clickedBtn)
            return;

        // The parameter must be one of the keys GetButtonForSortBy recognises, or no button is
        // highlighted afterwards.
        if (clickedBtn.CommandParameter is not string param)
            return;

        // Toggle direction if same column
        if (viewModel.SortBy == param)
            viewModel.SortAscending = !viewModel.SortAscending;
        else
        {
            // Choosing a different column always restarts ascending. For example, SortBy "Name"
            // descending, then a click on Phone gives "Phone" ascending, while a second click on
            // Phone would flip it to descending.
            viewModel.SortBy = param;
            viewModel.SortAscending = true;
        }

        // Execute sorting command
        if (viewModel.SortDataCommand?.CanExecute(param) == true)
            viewModel.SortDataCommand.Execute(param);

        // Update UI borders
        RefreshSortButtons();
    }

    // Sync button UI when sorting changes programmatically
    private void RefreshSortButtons()
    {
        if (BindingContext is not CustomerListViewModel viewModel)
            return;

        // Debug: Check current values
        System.Diagnostics.Debug.WriteLine($"Current SortBy: {viewModel.SortBy}, SortAscending: {viewModel.SortAscending}");

        // 1. Reset ALL buttons to default state first
        ResetAllButtons();

        // 2. Get the active button
        var activeButton = GetButtonForSortBy(viewModel.SortBy);

        // With an unrecognised SortBy, all buttons stay in the reset style and no header label is
        // changed.
        if (activeButton == null)
        {
            System.Diagnostics.Debug.WriteLine($"No active button found for SortBy: {viewModel.SortBy}");
            return;
        }

        // 3. Style the active button - HIGHLIGHTED PURPLE with WHITE TEXT
        activeButton.BorderWidth = 2;
        activeButton.BorderColor = Colors.Purple;
        activeButton.TextColor = Colors.White;

        // 4. Update header text with arrows
        UpdateHeaderWithArrow(activeButton);
    }

    /// <summary>
    /// Only border width, border colour and text colour are reset; header label texts keep whatever
    /// arrow they were last given.
    /// </summary>
    private void ResetAllButtons()
    {
        // Helper method to reset all sort buttons to default state
        var buttons = new[] { SortNameButton, SortPhoneButton, SortEmailButton, SortVisitsButton, SortLastVisitButton };

        foreach (var button in buttons)
        {
            button.BorderWidth = 0;
            button.BorderColor = Colors.Transparent;
            button.TextColor = Colors.Black; // Reset to default text color
        }
    }

    /// <summary>
    /// Matching is exact and case-sensitive; any other string, including null, yields null.
    /// </summary>
    private Button GetButtonForSortBy(string sortBy)
    {
        return sortBy switch
        {
            "Name" => SortNameButton,
            "Phone" => SortPhoneButton,
            "Email" => SortEmailButton,
            "Visits" => SortVisitsButton,
            "LastVisit" => SortLastVisitButton,
            _ => null
        };
    }

    private void UpdateHeaderWithArrow(Button activeButton)
    {
        var viewModel = BindingContext as CustomerListViewModel;
        if (viewModel == null) return;

        // An upward triangle marks ascending and a downward triangle marks descending.
        var arrow = viewModel.SortAscending ? "△" : "▽";

        // Compares against the page's named buttons, so only those five can change a header label.
        if (activeButton == SortNameButton)
            CustomerHeaderLabel.Text = $"Customer {arrow}";
        else if (activeButton == SortPhoneButton)
            PhoneHeaderLabel.Text = $"Phone {arrow}";
        else if (activeButton == SortEmailButton)
            EmailHeaderLabel.Text = $"Email {arrow}";
        else if (activeButton == SortVisitsButton)
            VisitsHeaderLabel.Text = $"Visits {arrow}";
        else if (activeButton == SortLastVisitButton)
            LastVisitHeaderLabel.Text = $"Last {arrow}";

        // All five header labels get font size 14, whichever column is active.
        CustomerHeaderLabel.FontSize = 14;
        PhoneHeaderLabel.FontSize = 14;
        EmailHeaderLabel.FontSize = 14;
        VisitsHeaderLabel.FontSize = 14;
        LastVisitHeaderLabel.FontSize = 14;
    }
}
