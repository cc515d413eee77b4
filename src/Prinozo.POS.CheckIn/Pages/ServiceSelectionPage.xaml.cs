/*
 * Builds the check-in page's whole interface in code and binds it to whatever BindingContext the
 * page receives. A four-row grid holds a header, category tabs, a selection summary with Clear All
 * buttons, and two panels that share the last row, one for services and one for categories, chosen
 * by IsCategoryOnlyMode. A loading overlay spans all four rows, and its visibility is bound to
 * IsLoading. Colours come from application resources by key.
 */
using Prinozo.POS.CheckIn.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Prinozo.POS.CheckIn.Pages
{
    public partial class ServiceSelectionPage : ContentPage
    {
        /// <summary>
        /// Fixed colour rather than a theme resource, so the Clear All outline and text stay the
        /// same in light and dark themes.
        /// </summary>
        private static readonly Color ClearButtonColor = new Color(0.8627451f, 0.20784314f, 0.27058825f, 1f);
        /// <summary>
        /// Used for both Finish buttons' background and shadow brush.
        /// </summary>
        private static readonly Color FinishButtonColor = new Color(0.15686275f, 0.654902f, 0.27058825f, 1f);

        /// <summary>
        /// Kept as fields and registered in the page's name scope.
        /// </summary>
        private Button ClearServicesButton;
        private Button ClearCategoriesButton;

        public ServiceSelectionPage()
        {
            // Builds every control and assigns Content, so bindings resolve once BindingContext is
            // set.
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when there is no running Application or the key is absent.
        /// </summary>
        private static object? FindStaticResource(string key)
        {
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return null;
        }

        private static Color? FindColor(string key)
        {
            // Yields null when the key is missing or holds a non-Color value.
            return FindStaticResource(key) as Color;
        }

        /// <summary>
        /// Both Clear buttons share one grid cell; IsCategoryOnlyMode decides which summary label
        /// and row-3 panel show, while HasSelectedServices or HasSelectedCategories decides each
        /// button.
        /// </summary>
        [MemberNotNull(nameof(ClearServicesButton))]
        [MemberNotNull(nameof(ClearCategoriesButton))]
        private void InitializeComponent()
        {
            var invertedBoolConverter = new InvertedBoolConverter();
            var boolToColorConverter = new BoolToColorConverter();
            var boolToTextConverter = new BoolToTextConverter();
            var isItemInCollectionConverter = new IsItemInCollectionConverter();

            var rootGrid = new Grid();
            ClearServicesButton = new Button();
            ClearCategoriesButton = new Button();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ClearServicesButton", ClearServicesButton);
            if (ClearServicesButton.StyleId == null)
            {
                ClearServicesButton.StyleId = "ClearServicesButton";
            }
            nameScope.RegisterName("ClearCategoriesButton", ClearCategoriesButton);
            if (ClearCategoriesButton.StyleId == null)
            {
                ClearCategoriesButton.StyleId = "ClearCategoriesButton";
            }

            Title = "Select Services";
            this.SetAppThemeColor(VisualElement.BackgroundColorProperty, FindColor("White"), FindColor("Gray800"));

            isItemInCollectionConverter.SelectedColor = (Color)FindStaticResource("Themebg2")!;
            isItemInCollectionConverter.UnselectedColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f);
            Resources.Add("IsItemInCollectionConverter", isItemInCollectionConverter);
            Resources.Add("InvertedBoolConverter", invertedBoolConverter);
            Resources.Add("BoolToColorConverter", boolToColorConverter);
            Resources.Add("BoolToTextConverter", boolToTextConverter);

            rootGrid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star));
            rootGrid.Padding = new Thickness(5);
            rootGrid.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("Gray100"));

            // Header with customer name and instructions
            var headerBorder = new Border();
            Grid.SetRow(headerBorder, 0);
            headerBorder.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("Theme"));
            headerBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(12) };
            headerBorder.Padding = new Thickness(20);
            headerBorder.Margin = new Thickness(0, 0, 0, 10);

            var headerGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star))
            };

            var customerIcon = new Label
            {
                Text = "👤",
                FontSize = 24,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 15, 0)
            };
            Grid.SetColumn(customerIcon, 0);
            headerGrid.Children.Add(customerIcon);

            var headerText = new VerticalStackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(headerText, 1);

            var customerNameLabel = new Label
            {
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                TextColor = Colors.White
            };
            customerNameLabel.SetBinding(Label.TextProperty, new Binding("CustomerName"));
            headerText.Children.Add(customerNameLabel);

            var instructionLabel = new Label
            {
                FontSize = 14,
                TextColor = new Color(0.9098039f, 0.9098039f, 1f, 1f),
                Margin = new Thickness(0, 4, 0, 0)
            };
            instructionLabel.SetBinding(Label.TextProperty, new Binding("IsCategoryOnlyMode",
                converter: boolToTextConverter,
                converterParameter: "Select the service categories you need|Select the services you would like today"));
            headerText.Children.Add(instructionLabel);

            headerGrid.Children.Add(headerText);
            headerBorder.Content = headerGrid;
            rootGrid.Children.Add(headerBorder);

            // Category tabs
            var categoryBarBorder = new Border();
            Grid.SetRow(categoryBarBorder, 1);
            categoryBarBorder.Padding = new Thickness(2);
            categoryBarBorder.SetValue(Border.StrokeProperty, FindStaticResource("Gray100"));
            categoryBarBorder.StrokeThickness = 2;
            categoryBarBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(6) };
            categoryBarBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, FindColor("Gray100"), FindColor("Gray600"));
            categoryBarBorder.Margin = new Thickness(0, 0, 0, 10);
            categoryBarBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCategoryOnlyMode", converter: invertedBoolConverter));

            var categoryBarGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto)),
                RowSpacing = 5
            };

            var categoryScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Default
            };
            Grid.SetRow(categoryScroll, 0);

            var categoriesView = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 10 }
            };
            categoriesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Categories"));
            categoriesView.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("SelectedCategory"));

            var categoryTabTemplate = new DataTemplate();
            categoryTabTemplate.LoadTemplate = new CategoryTabTemplate
            {
                root = this,
                parentValues = new object[] { categoryTabTemplate, categoriesView, categoryScroll, categoryBarGrid, categoryBarBorder, rootGrid, this }
            }.LoadDataTemplate;
            categoriesView.ItemTemplate = categoryTabTemplate;

            categoryScroll.Content = categoriesView;
            categoryBarGrid.Children.Add(categoryScroll);
            categoryBarBorder.Content = categoryBarGrid;
            rootGrid.Children.Add(categoryBarBorder);

            // Selection summary
            var summaryBorder = new Border();
            Grid.SetRow(summaryBorder, 2);
            summaryBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, FindColor("White"), FindColor("Gray700"));
            summaryBorder.SetValue(Border.StrokeProperty, FindStaticResource("Theme"));
            summaryBorder.StrokeThickness = 2;
            summaryBorder.Padding = new Thickness(15, 10);
            summaryBorder.Margin = new Thickness(0, 0, 0, 10);
            summaryBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8) };

            var summaryGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto))
            };

            var selectedServicesLabel = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(selectedServicesLabel, 0);
            selectedServicesLabel.SetBinding(Label.TextProperty, new Binding("SelectedServicesText"));
            selectedServicesLabel.SetAppThemeColor(Label.TextColorProperty, FindColor("Black"), FindColor("White"));
            selectedServicesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCategoryOnlyMode", converter: invertedBoolConverter));
            summaryGrid.Children.Add(selectedServicesLabel);

            var selectedCategoriesLabel = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(selectedCategoriesLabel, 0);
            selectedCategoriesLabel.SetBinding(Label.TextProperty, new Binding("SelectedCategoriesText"));
            selectedCategoriesLabel.SetAppThemeColor(Label.TextColorProperty, FindColor("Black"), FindColor("White"));
            selectedCategoriesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCategoryOnlyMode"));
            summaryGrid.Children.Add(selectedCategoriesLabel);

            Grid.SetColumn(ClearServicesButton, 1);
            ClearServicesButton.Text = "Clear All";
            ClearServicesButton.SetBinding(Button.CommandProperty, new Binding("ClearAllCommand"));
            ClearServicesButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSelectedServices"));
            ClearServicesButton.BackgroundColor = Colors.Transparent;
            ClearServicesButton.TextColor = ClearButtonColor;
            ClearServicesButton.BorderColor = ClearButtonColor;
            ClearServicesButton.BorderWidth = 1;
            ClearServicesButton.FontSize = 14;
            ClearServicesButton.CornerRadius = 8;
            ClearServicesButton.Padding = new Thickness(15, 8);
            summaryGrid.Children.Add(ClearServicesButton);

            Grid.SetColumn(ClearCategoriesButton, 1);
            ClearCategoriesButton.Text = "Clear All";
            ClearCategoriesButton.SetBinding(Button.CommandProperty, new Binding("ClearAllCommand"));
            ClearCategoriesButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSelectedCategories"));
            ClearCategoriesButton.BackgroundColor = Colors.Transparent;
            ClearCategoriesButton.TextColor = ClearButtonColor;
            ClearCategoriesButton.BorderColor = ClearButtonColor;
            ClearCategoriesButton.BorderWidth = 1;
            ClearCategoriesButton.FontSize = 14;
            ClearCategoriesButton.CornerRadius = 8;
            ClearCategoriesButton.Padding = new Thickness(15, 8);
            summaryGrid.Children.Add(ClearCategoriesButton);

            summaryBorder.Content = summaryGrid;
            rootGrid.Children.Add(summaryBorder);

            // Services list
            var servicesBorder = new Border();
            Grid.SetRow(servicesBorder, 3);
            servicesBorder.Padding = new Thickness(5);
            servicesBorder.SetValue(Border.StrokeProperty, FindStaticResource("White"));
            servicesBorder.StrokeThickness = 2;
            servicesBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(6) };
            servicesBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, FindColor("White"), FindColor("Gray600"));
            servicesBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCategoryOnlyMode", converter: invertedBoolConverter));

            var servicesGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto)),
                RowSpacing = 10,
                Margin = new Thickness(10)
            };

            var servicesTitle = new Label
            {
                Text = "Services",
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(servicesTitle, 0);
            servicesTitle.FontSize = Device.GetNamedSize(NamedSize.Medium, servicesTitle.GetType());
            servicesTitle.SetAppThemeColor(Label.TextColorProperty, FindColor("Black"), FindColor("White"));
            servicesGrid.Children.Add(servicesTitle);

            var servicesScroll = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Default,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(servicesScroll, 1);

            var servicesView = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    Span = 3,
                    HorizontalItemSpacing = 10,
                    VerticalItemSpacing = 5
                }
            };
            servicesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("FilteredServices"));

            var serviceItemTemplate = new DataTemplate();
            serviceItemTemplate.LoadTemplate = new ServiceItemTemplate
            {
                root = this,
                parentValues = new object[] { serviceItemTemplate, servicesView, servicesScroll, servicesGrid, servicesBorder, rootGrid, this }
            }.LoadDataTemplate;
            servicesView.ItemTemplate = serviceItemTemplate;

            servicesScroll.Content = servicesView;
            servicesGrid.Children.Add(servicesScroll);

            var finishServicesButton = new Button
            {
                Text = "Finish Check-In",
                BackgroundColor = FinishButtonColor,
                TextColor = Colors.White,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                CornerRadius = 12,
                HeightRequest = 78,
                Margin = new Thickness(0, 10, 0, 0),
                Shadow = new Shadow
                {
                    Brush = new SolidColorBrush(FinishButtonColor),
                    Opacity = 0.3f,
                    Radius = 8f,
                    Offset = new Point(0, 2)
                }
            };
            Grid.SetRow(finishServicesButton, 2);
            finishServicesButton.SetBinding(Button.CommandProperty, new Binding("FinishCommand"));
            finishServicesButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("HasSelectedServices"));
            servicesGrid.Children.Add(finishServicesButton);

            servicesBorder.Content = servicesGrid;
            rootGrid.Children.Add(servicesBorder);

            // Category selection list
            var categorySelectionBorder = new Border();
            Grid.SetRow(categorySelectionBorder, 3);
            categorySelectionBorder.Padding = new Thickness(5);
            categorySelectionBorder.SetValue(Border.StrokeProperty, FindStaticResource("White"));
            categorySelectionBorder.StrokeThickness = 2;
            categorySelectionBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(6) };
            categorySelectionBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, FindColor("White"), FindColor("Gray600"));
            categorySelectionBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCategoryOnlyMode"));

            var categorySelectionGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto)),
                RowSpacing = 10,
                Margin = new Thickness(10)
            };

            var categorySelectionTitle = new Label
            {
                Text = "Select Service Categories",
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(categorySelectionTitle, 0);
            categorySelectionTitle.FontSize = Device.GetNamedSize(NamedSize.Medium, categorySelectionTitle.GetType());
            categorySelectionTitle.SetAppThemeColor(Label.TextColorProperty, FindColor("Black"), FindColor("White"));
            categorySelectionGrid.Children.Add(categorySelectionTitle);

            // Category-only mode, where OnPreviousClicked acts: beside the title
            var previousButton = new Button
            {
                Text = "Previous",
                BackgroundColor = Colors.Transparent,
                FontSize = 14,
                CornerRadius = 8,
                BorderWidth = 1,
                Padding = new Thickness(15, 8),
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(previousButton, 0);
            previousButton.SetValue(Button.TextColorProperty, FindStaticResource("Theme"));
            previousButton.SetValue(Button.BorderColorProperty, FindStaticResource("Theme"));
            previousButton.Clicked += OnPreviousClicked;
            categorySelectionGrid.Children.Add(previousButton);

            var categorySelectionScroll = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Default,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(categorySelectionScroll, 1);

            var selectableCategoriesView = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    Span = 4,
                    HorizontalItemSpacing = 15,
                    VerticalItemSpacing = 15
                }
            };
            selectableCategoriesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("SelectableCategories"));

            var categorySelectionTemplate = new DataTemplate();
            categorySelectionTemplate.LoadTemplate = new CategorySelectionTemplate
            {
                root = this,
                parentValues = new object[] { categorySelectionTemplate, selectableCategoriesView, categorySelectionScroll, categorySelectionGrid, categorySelectionBorder, rootGrid, this }
            }.LoadDataTemplate;
            selectableCategoriesView.ItemTemplate = categorySelectionTemplate;

            categorySelectionScroll.Content = selectableCategoriesView;
            categorySelectionGrid.Children.Add(categorySelectionScroll);

            var finishCategoriesButton = new Button
            {
                Text = "Finish Check-In",
                BackgroundColor = FinishButtonColor,
                TextColor = Colors.White,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                CornerRadius = 12,
                HeightRequest = 78,
                Margin = new Thickness(0, 10, 0, 0),
                Shadow = new Shadow
                {
                    Brush = new SolidColorBrush(FinishButtonColor),
                    Opacity = 0.3f,
                    Radius = 8f,
                    Offset = new Point(0, 2)
                }
            };
            Grid.SetRow(finishCategoriesButton, 2);
            finishCategoriesButton.SetBinding(Button.CommandProperty, new Binding("FinishCommand"));
            finishCategoriesButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("HasSelectedCategories"));
            categorySelectionGrid.Children.Add(finishCategoriesButton);

            categorySelectionBorder.Content = categorySelectionGrid;
            rootGrid.Children.Add(categorySelectionBorder);

            // Loading overlay
            var loadingOverlay = new Border
            {
                Background = new SolidColorBrush(new Color(0f, 0f, 0f, 0.5019608f)),
                ZIndex = 999
            };
            Grid.SetRow(loadingOverlay, 0);
            Grid.SetRowSpan(loadingOverlay, 4);
            loadingOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));

            var loadingStack = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 20
            };

            var loadingIndicator = new ActivityIndicator
            {
                Color = Colors.White,
                WidthRequest = 60,
                HeightRequest = 60
            };
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
            loadingStack.Children.Add(loadingIndicator);

            var loadingLabel = new Label
            {
                TextColor = Colors.White,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };
            loadingLabel.SetBinding(Label.TextProperty, new Binding("LoadingMessage"));
            loadingStack.Children.Add(loadingLabel);

            loadingOverlay.Content = loadingStack;
            rootGrid.Children.Add(loadingOverlay);

            Content = rootGrid;
        }
    }
}
