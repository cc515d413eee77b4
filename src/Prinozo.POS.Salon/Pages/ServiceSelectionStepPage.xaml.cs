/*
 * Shows product categories as cards in a three-per-row grid, builds every card in code, and lets
 * the user tap product rows to select or clear them. The injected view model is the binding
 * context. Each card's subtree instead binds to one category, and each product row binds to one
 * item in that category's Products. The grid is rebuilt when the page appears, after
 * InitializeAsync and ApplyExistingSelections run in that order. It is also rebuilt whenever the
 * view model reports that its Categories property changed. Header taps go to the view model's
 * expansion command, while product taps are handled here by flipping IsSelected.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Prinozo.POS.Salon.ViewModels;
using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Pages;

public partial class ServiceSelectionStepPage : ContentPage
{
    private readonly ServiceSelectionStepViewModel _viewModel;

    public ServiceSelectionStepPage(ServiceSelectionStepViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;

        // Subscribe to category collection changes to arrange in grid
        _viewModel.PropertyChanged += (s, e) =>
        {
            // Only a change notification for the Categories property itself triggers a rebuild;
            // items added to or removed from the existing collection do not come through this
            // handler.
            if (e.PropertyName == nameof(_viewModel.Categories))
            {
                ArrangeCategoriesInGrid();
            }
        };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Awaited so that selections are applied and the grid is built only after initialization
        // has finished.
        await _viewModel.InitializeAsync();

        // Set existing selections if any
        _viewModel.ApplyExistingSelections();

        // Arrange categories in 3-column grid
        ArrangeCategoriesInGrid();
    }

    private void ArrangeCategoriesInGrid()
    {
        // Each rebuild discards the previous cards, so repeated calls from appearing and from
        // property changes do not stack duplicate cards.
        CategoriesGrid.Children.Clear();

        for (int i = 0; i < _viewModel.Categories.Count; i++)
        {
            var category = _viewModel.Categories[i];
            var categoryView = CreateCategoryView(category);

            // 3 columns layout
            int row = i / 3;
            // Index i fills rows left to right, so i = 4 gives row 1, column 1, and seven
            // categories occupy rows 0 to 2 with one card in the last row.
            int col = i % 3;

            // Add row definition if needed
            while (CategoriesGrid.RowDefinitions.Count <= row)
            {
                // Adds auto-height rows until the needed row index exists; rows are never removed
                // here.
                CategoriesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            Grid.SetRow(categoryView, row);
            Grid.SetColumn(categoryView, col);
            CategoriesGrid.Children.Add(categoryView);
        }
    }

    private View CreateCategoryView(CategoryWithProducts category)
    {
        // Setting the category as this card's binding context makes every relative path below,
        // such as Name, HasSelection and IsExpanded, resolve against that category.
        var container = new Border
        {
            BackgroundColor = Colors.White,
            Stroke = Colors.LightGray,
            StrokeThickness = 1,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 10 },
            Padding = 0,
            Margin = 2,
            BindingContext = category
        };

        var mainStack = new VerticalStackLayout { Spacing = 0 };

        // Category Header (Clickable)
        var headerBorder = new Border
        {
            BackgroundColor = Color.FromArgb("#4A4A4A"),
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new CornerRadius(10, 10, 0, 0) },
            Padding = 10
        };

        var tapGesture = new TapGestureRecognizer();
        // The explicit source makes the command come from the page's view model rather than from
        // the category context.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ToggleCategoryExpansionCommand", source: _viewModel));
        // The path "." passes the category object itself as the command parameter, so the command
        // knows which card was tapped.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        headerBorder.GestureRecognizers.Add(tapGesture);

        var headerGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(),
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto }
            },
            ColumnSpacing = 10
        };

        // Category Name
        var nameLabel = new Label
        {
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.WordWrap
        };
        nameLabel.SetBinding(Label.TextProperty, "Name");
        Grid.SetColumn(nameLabel, 0);
        headerGrid.Children.Add(nameLabel);

        // Selected count badge (shows only if items are selected)
        var selectedBadge = new Border
        {
            BackgroundColor = Colors.Blue,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 10 },
            Padding = new Thickness(4, 2)
        };
        // The badge is hidden whenever the category reports no selection.
        selectedBadge.SetBinding(VisualElement.IsVisibleProperty, "HasSelection");

        var badgeText = new Label
        {
            TextColor = Colors.White,
            FontSize = 11,
            FontAttributes = FontAttributes.Bold
        };
        badgeText.SetBinding(Label.TextProperty, "SelectedCount");
        selectedBadge.Content = badgeText;
        Grid.SetColumn(selectedBadge, 1);
        headerGrid.Children.Add(selectedBadge);

        // Expand/Collapse Icon
        var expandIcon = new Label
        {
            FontSize = 18,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        // The converter is looked up in application resources; if that entry is not an
        // IValueConverter, the cast yields null and the binding runs without conversion.
        expandIcon.SetBinding(Label.TextProperty, new Binding("IsExpanded",
            converter: Application.Current.Resources["BoolToExpandIconConverter"] as IValueConverter));
        Grid.SetColumn(expandIcon, 2);
        headerGrid.Children.Add(expandIcon);

        headerBorder.Content = headerGrid;
        mainStack.Children.Add(headerBorder);

        // Products List (Collapsible) - Using CheckBox for multi-select
        var productsStack = new VerticalStackLayout
        {
            Spacing = 3,
            Padding = new Thickness(8, 0, 8, 8)
        };
        // Collapsing hides the whole products area, including the loading indicator.
        productsStack.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded");

        // Loading indicator
        var loadingIndicator = new ActivityIndicator
        {
            WidthRequest = 25,
            HeightRequest = 25,
            Color = Colors.Blue,
            HorizontalOptions = LayoutOptions.Center,
            Margin = 8
        };
        loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoadingProducts");
        // The indicator is bound to IsLoadingProducts for both spinning and visibility, so it
        // disappears entirely when loading ends.
        loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoadingProducts");
        productsStack.Children.Add(loadingIndicator);

        // Products CollectionView with Multi-Select
        var productsCollection = new CollectionView
        {
            SelectionMode = SelectionMode.None, // Disable built-in selection for multi-select
            ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
            VerticalOptions = LayoutOptions.Start
        };
        productsCollection.SetBinding(ItemsView.ItemsSourceProperty, "Products");
        // The inverted binding on the same flag makes the list and the indicator take turns, and
        // only one of them is visible at a time. Built-in selection is off, so row selection comes
        // only from IsSelected.
        productsCollection.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("IsLoadingProducts",
                        converter: Application.Current.Resources["InvertedBoolConverter"] as IValueConverter));

        // The factory runs once per realized row, so each row gets its own border, gesture
        // recognizer and checkbox.
        productsCollection.ItemTemplate = new DataTemplate(() =>
        {
            var itemBorder = new Border
            {
                StrokeThickness = 1,
                Padding = 10,
                Margin = 1,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 5 }
            };

            // Background color based on selection
            itemBorder.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("IsSelected",
                           converter: Application.Current.Resources["BoolToBackgroundConverter"] as IValueConverter));
            // The stroke uses the same converter as the background but passes a parameter string.
            // The converter therefore gets different inputs for the two properties.
            itemBorder.SetBinding(Border.StrokeProperty,
                new Binding("IsSelected",
                           converter: Application.Current.Resources["BoolToBackgroundConverter"] as IValueConverter,
                           converterParameter: "Blue,LightGray"));

            // Add tap gesture for item selection
            var itemTapGesture = new TapGestureRecognizer();
            // The handler sits on the page. Its sender is this border, whose binding context is
            // the row's item, inherited from the template.
            itemTapGesture.Tapped += OnProductTapped;
            itemBorder.GestureRecognizers.Add(itemTapGesture);

            var itemGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto }, // Checkbox
                    new ColumnDefinition { Width = GridLength.Star }, // Details
                    new ColumnDefinition { Width = GridLength.Auto }  // Price
                },
                ColumnSpacing = 8
            };

            // Checkbox for selection
            var selectionCheckbox = new CheckBox
            {
                Color = Colors.Blue,
                Scale = 0.8
            };
            // The checkbox reflects IsSelected, so a toggle made by tapping elsewhere on the row
            // also shows up here.
            selectionCheckbox.SetBinding(CheckBox.IsCheckedProperty, "IsSelected");
            Grid.SetColumn(selectionCheckbox, 0);
            itemGrid.Children.Add(selectionCheckbox);

            // Product details
            var detailsStack = new VerticalStackLayout { Spacing = 1 };

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                TextColor = Colors.Black,
                LineBreakMode = LineBreakMode.WordWrap
            };
            // A nested path reads the name from the item's Product object rather than from the
            // item itself.
            nameLabel.SetBinding(Label.TextProperty, "Product.Name");
            detailsStack.Children.Add(nameLabel);

            var durationLabel = new Label
            {
                FontSize = 12,
                TextColor = Colors.Gray
            };
            // Duration and price are shown from the item's display properties rather than being
            // formatted here.
            durationLabel.SetBinding(Label.TextProperty, "DisplayDuration");
            detailsStack.Children.Add(durationLabel);

            Grid.SetColumn(detailsStack, 1);
            itemGrid.Children.Add(detailsStack);

            // Price
            var priceLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Colors.Blue,
                VerticalOptions = LayoutOptions.Center
            };
            priceLabel.SetBinding(Label.TextProperty, "DisplayPrice");
            Grid.SetColumn(priceLabel, 2);
            itemGrid.Children.Add(priceLabel);

            itemBorder.Content = itemGrid;
            // The border is the template root, which is why OnProductTapped receives it as sender.
            return itemBorder;
        });

        productsStack.Children.Add(productsCollection);
        // The product area is appended under the header so it appears beneath it inside the card.
        mainStack.Children.Add(productsStack);

        container.Content = mainStack;
        return container;
    }

    // Handle product tap for multi-selection
    private void OnProductTapped(object sender, TappedEventArgs e)
    {
        if (sender is Border border)
        {
            // Any sender that is not a Border, or a context that is not a SelectableProduct, is
            // ignored without error.
            var viewModel = border.BindingContext as SelectableProduct;
            // Flipping the flag is the only state change made here; selection counts and visuals
            // depend on bindings to IsSelected.
            if (viewModel != null)
            {
                // Toggle selection
                viewModel.IsSelected = !viewModel.IsSelected;

                // The converter will handle visual feedback based on IsSelected
            }
        }
    }
}
