/*
 * Builds the terminal scanner screen entirely in code: a header, a scrolling body with status,
 * network and result cards, and a footer with the scan button. Shared colors, styles and a
 * converter are created once and stored in Resources so the per-item template can reuse them. All
 * data reaches the page through string bindings.
 */
using Prinozo.POS.Salon.Converters;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class PaxScanPage : ContentPage
{
    public PaxScanPage(PaxScanViewModel viewModel)
    {
        // This must run before anything reads Resources, since the item template looks up colors
        // and styles there.
        InitializeComponent();
        // Every string binding path on this page resolves against this view model.
        BindingContext = viewModel;
    }

    /// <summary>
    /// Builds the whole page in code.
    /// </summary>
    private void InitializeComponent()
    {
        var invertedBoolConverter = new InvertedBoolConverter();
        var primaryBlue = Color.FromArgb("#2196F3");
        var secondaryBlue = Color.FromArgb("#64B5F6");
        var accentGreen = Color.FromArgb("#E91E63");
        var accentOrange = Color.FromArgb("#9C27B0");
        var cardBackground = Color.FromArgb("#FFFFFF");
        var textPrimary = Color.FromArgb("#212121");
        var textSecondary = Color.FromArgb("#757575");
        var surfaceBackground = Color.FromArgb("#F5F5F5");

        var headerGradient = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 1),
            GradientStops =
            {
                new GradientStop(accentOrange, 0f),
                new GradientStop(primaryBlue, 1f)
            }
        };

        var headerLabelStyle = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontSizeProperty, Value = 24d },
                new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                new Setter { Property = Label.TextColorProperty, Value = Colors.White }
            }
        };

        var subHeaderLabelStyle = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontSizeProperty, Value = 14d },
                new Setter { Property = Label.TextColorProperty, Value = Colors.White },
                new Setter { Property = VisualElement.OpacityProperty, Value = 0.8 }
            }
        };

        var cardStyle = new Style(typeof(Frame))
        {
            Setters =
            {
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = cardBackground },
                new Setter { Property = Microsoft.Maui.Controls.Frame.CornerRadiusProperty, Value = 12f },
                new Setter { Property = Microsoft.Maui.Controls.Frame.HasShadowProperty, Value = true },
                new Setter { Property = Microsoft.Maui.Controls.Frame.PaddingProperty, Value = new Thickness(16) },
                new Setter { Property = View.MarginProperty, Value = new Thickness(16, 8) }
            }
        };

        var primaryButtonStyle = new Style(typeof(Button))
        {
            Setters =
            {
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = accentOrange },
                new Setter { Property = Button.TextColorProperty, Value = Colors.White },
                new Setter { Property = Button.CornerRadiusProperty, Value = 8 },
                new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                new Setter { Property = VisualElement.HeightRequestProperty, Value = 44d }
            }
        };

        var secondaryButtonStyle = new Style(typeof(Button))
        {
            Setters =
            {
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent },
                new Setter { Property = Button.TextColorProperty, Value = accentOrange },
                new Setter { Property = Button.BorderColorProperty, Value = accentOrange },
                new Setter { Property = Button.BorderWidthProperty, Value = 1d },
                new Setter { Property = Button.CornerRadiusProperty, Value = 8 },
                new Setter { Property = VisualElement.HeightRequestProperty, Value = 36d }
            }
        };

        Resources = new ResourceDictionary
        {
            { "InvertedBoolConverter", invertedBoolConverter },
            { "PrimaryBlue", primaryBlue },
            { "SecondaryBlue", secondaryBlue },
            { "AccentGreen", accentGreen },
            { "AccentOrange", accentOrange },
            { "CardBackground", cardBackground },
            { "TextPrimary", textPrimary },
            { "TextSecondary", textSecondary },
            { "SurfaceBackground", surfaceBackground },
            { "HeaderGradient", headerGradient },
            { "HeaderLabelStyle", headerLabelStyle },
            { "SubHeaderLabelStyle", subHeaderLabelStyle },
            { "CardStyle", cardStyle },
            { "PrimaryButtonStyle", primaryButtonStyle },
            { "SecondaryButtonStyle", secondaryButtonStyle }
        };

        Title = "PAX Terminal Scanner";
        Shell.SetNavBarIsVisible(this, true);

        var rootGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        // Header
        var headerGrid = new Grid
        {
            Background = headerGradient,
            HeightRequest = 120,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var headerTextStack = new StackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(20, 0)
        };
        headerTextStack.Children.Add(new Label { Text = "PAX Terminal Scanner", Style = headerLabelStyle });
        headerTextStack.Children.Add(new Label { Text = "Discover and verify PAX payment terminals on your network (Port 10009)", Style = subHeaderLabelStyle });
        headerGrid.Add(headerTextStack, 0, 0);

        var headerIconGrid = new Grid
        {
            WidthRequest = 60,
            HeightRequest = 60,
            Margin = new Thickness(20, 0)
        };
        headerIconGrid.Children.Add(new Microsoft.Maui.Controls.Shapes.Ellipse
        {
            Fill = Brush.White,
            Opacity = 0.2,
            WidthRequest = 60,
            HeightRequest = 60
        });
        headerIconGrid.Children.Add(new Label
        {
            Text = "💳",
            FontSize = 24,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        });
        headerGrid.Add(headerIconGrid, 1, 0);

        rootGrid.Add(headerGrid, 0, 0);

        // Content
        var scrollView = new ScrollView { BackgroundColor = surfaceBackground };
        var contentStack = new StackLayout { Spacing = 0 };

        // Scan status card
        var statusFrame = new Frame { Style = cardStyle };
        var statusGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        var statusHeaderGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        statusHeaderGrid.Add(new Label
        {
            Text = "Scan Status",
            FontSize = 18,
            FontAttributes = FontAttributes.Bold,
            TextColor = textPrimary
        }, 0, 0);

        var scanIndicator = new ActivityIndicator
        {
            Color = accentOrange,
            WidthRequest = 24,
            HeightRequest = 24
        };
        scanIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsScanning");
        scanIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsScanning");
        statusHeaderGrid.Add(scanIndicator, 1, 0);
        statusGrid.Add(statusHeaderGrid, 0, 0);

        var scanProgressLabel = new Label
        {
            FontSize = 14,
            TextColor = textSecondary,
            Margin = new Thickness(0, 8, 0, 0)
        };
        scanProgressLabel.SetBinding(Label.TextProperty, "ScanProgress");
        statusGrid.Add(scanProgressLabel, 0, 1);

        var progressBar = new ProgressBar
        {
            ProgressColor = accentOrange,
            BackgroundColor = Color.FromArgb("#E0E0E0"),
            HeightRequest = 4,
            Margin = new Thickness(0, 8, 0, 0)
        };
        progressBar.SetBinding(ProgressBar.ProgressProperty, "ProgressPercentage");
        progressBar.SetBinding(VisualElement.IsVisibleProperty, "IsScanning");
        statusGrid.Add(progressBar, 0, 2);

        var resultsGrid = new Grid
        {
            Margin = new Thickness(0, 12, 0, 0),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        resultsGrid.SetBinding(VisualElement.IsVisibleProperty, "HasScanResults");

        var scannedStack = new StackLayout { HorizontalOptions = LayoutOptions.Center };
        var scannedValueLabel = new Label
        {
            FontSize = 20,
            FontAttributes = FontAttributes.Bold,
            TextColor = accentOrange,
            HorizontalOptions = LayoutOptions.Center
        };
        scannedValueLabel.SetBinding(Label.TextProperty, "ScannedIPs");
        scannedStack.Children.Add(scannedValueLabel);
        scannedStack.Children.Add(new Label
        {
            Text = "Scanned",
            FontSize = 12,
            TextColor = textSecondary,
            HorizontalOptions = LayoutOptions.Center
        });
        resultsGrid.Add(scannedStack, 0, 0);

        var foundStack = new StackLayout { HorizontalOptions = LayoutOptions.Center };
        var foundValueLabel = new Label
        {
            FontSize = 20,
            FontAttributes = FontAttributes.Bold,
            TextColor = accentGreen,
            HorizontalOptions = LayoutOptions.Center
        };
        foundValueLabel.SetBinding(Label.TextProperty, "FoundTerminals");
        foundStack.Children.Add(foundValueLabel);
        foundStack.Children.Add(new Label
        {
            Text = "Found",
            FontSize = 12,
            TextColor = textSecondary,
            HorizontalOptions = LayoutOptions.Center
        });
        resultsGrid.Add(foundStack, 1, 0);

        var totalStack = new StackLayout { HorizontalOptions = LayoutOptions.Center };
        var totalValueLabel = new Label
        {
            FontSize = 20,
            FontAttributes = FontAttributes.Bold,
            TextColor = textSecondary,
            HorizontalOptions = LayoutOptions.Center
        };
        totalValueLabel.SetBinding(Label.TextProperty, "TotalIPs");
        totalStack.Children.Add(totalValueLabel);
        totalStack.Children.Add(new Label
        {
            Text = "Total",
            FontSize = 12,
            TextColor = textSecondary,
            HorizontalOptions = LayoutOptions.Center
        });
        resultsGrid.Add(totalStack, 2, 0);

        statusGrid.Add(resultsGrid, 0, 3);
        statusFrame.Content = statusGrid;
        contentStack.Children.Add(statusFrame);

        // Network information card
        var networkFrame = new Frame { Style = cardStyle };
        networkFrame.SetBinding(VisualElement.IsVisibleProperty, "HasNetworkInfo");
        var networkStack = new StackLayout();
        networkStack.Children.Add(new Label
        {
            Text = "Network Information",
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            TextColor = textPrimary
        });
        var networkInfoLabel = new Label
        {
            FontSize = 14,
            TextColor = textSecondary,
            Margin = new Thickness(0, 4, 0, 0)
        };
        networkInfoLabel.SetBinding(Label.TextProperty, "NetworkInfo");
        networkStack.Children.Add(networkInfoLabel);
        networkFrame.Content = networkStack;
        contentStack.Children.Add(networkFrame);

        // Discovered terminals
        var discoveredHeaderLabel = new Label
        {
            Text = "Discovered PAX Terminals",
            FontSize = 18,
            FontAttributes = FontAttributes.Bold,
            TextColor = textPrimary,
            Margin = new Thickness(20, 16, 20, 8)
        };
        discoveredHeaderLabel.SetBinding(VisualElement.IsVisibleProperty, "HasDiscoveredTerminals");
        contentStack.Children.Add(discoveredHeaderLabel);

        var terminalsView = new CollectionView
        {
            SelectionMode = SelectionMode.None,
            BackgroundColor = Colors.Transparent,
            ItemTemplate = new DataTemplate(CreateTerminalItemTemplate)
        };
        terminalsView.SetBinding(ItemsView.ItemsSourceProperty, "DiscoveredTerminals");
        contentStack.Children.Add(terminalsView);

        // Empty state
        var emptyStateStack = new StackLayout
        {
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Margin = new Thickness(40),
            Spacing = 16
        };
        emptyStateStack.SetBinding(VisualElement.IsVisibleProperty, "ShowEmptyState");
        emptyStateStack.Children.Add(new Label
        {
            Text = "💳",
            FontSize = 48,
            HorizontalOptions = LayoutOptions.Center,
            Opacity = 0.3
        });
        emptyStateStack.Children.Add(new Label
        {
            Text = "No PAX Terminals Found",
            FontSize = 18,
            FontAttributes = FontAttributes.Bold,
            TextColor = textSecondary,
            HorizontalOptions = LayoutOptions.Center
        });
        emptyStateStack.Children.Add(new Label
        {
            Text = "Start a scan to discover PAX payment terminals on your network",
            FontSize = 14,
            TextColor = textSecondary,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center
        });
        contentStack.Children.Add(emptyStateStack);

        scrollView.Content = contentStack;
        rootGrid.Add(scrollView, 0, 1);

        // Footer
        var footerFrame = new Frame
        {
            BackgroundColor = cardBackground,
            CornerRadius = 0,
            HasShadow = true,
            Padding = new Thickness(20, 16)
        };
        var footerGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var selectedTerminalStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
        selectedTerminalStack.SetBinding(VisualElement.IsVisibleProperty, "HasSelectedTerminal");
        selectedTerminalStack.Children.Add(new Label
        {
            Text = "Selected Terminal:",
            FontSize = 12,
            TextColor = textSecondary
        });
        var selectedTerminalLabel = new Label
        {
            FontSize = 14,
            FontAttributes = FontAttributes.Bold,
            TextColor = textPrimary
        };
        selectedTerminalLabel.SetBinding(Label.TextProperty, "SelectedTerminalInfo");
        selectedTerminalStack.Children.Add(selectedTerminalLabel);
        footerGrid.Add(selectedTerminalStack, 0, 0);

        var noSelectionLabel = new Label
        {
            Text = "No terminal selected",
            FontSize = 14,
            TextColor = textSecondary,
            VerticalOptions = LayoutOptions.Center
        };
        noSelectionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSelectedTerminal", converter: invertedBoolConverter));
        footerGrid.Add(noSelectionLabel, 0, 0);

        var scanButton = new Button
        {
            Style = primaryButtonStyle,
            WidthRequest = 120,
            FontSize = 14
        };
        scanButton.SetBinding(Button.TextProperty, "ScanButtonText");
        scanButton.SetBinding(Button.CommandProperty, "ScanCommand");
        footerGrid.Add(scanButton, 1, 0);

        footerFrame.Content = footerGrid;
        rootGrid.Add(footerFrame, 0, 2);

        Content = rootGrid;
    }

    /// <summary>One found terminal: its address and serial number, and a button to use it.</summary>
    private object CreateTerminalItemTemplate()
    {
        // The casts depend on InitializeComponent having stored these keys; a missing key throws.
        var address = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold, TextColor = (Color)Resources["TextPrimary"] };
        address.SetBinding(Label.TextProperty, "IpAddress");
        var serial = new Label { FontSize = 13, TextColor = (Color)Resources["TextSecondary"] };
        serial.SetBinding(Label.TextProperty, new Binding("SerialNumber", stringFormat: "S/N {0}"));
        var useButton = new Button { Text = "Use", Style = (Style)Resources["PrimaryButtonStyle"], VerticalOptions = LayoutOptions.Center };
        // Inside an item the binding context is the terminal, so the command comes from the page's
        // BindingContext as read when the template runs, and "." passes that terminal as the
        // parameter.
        useButton.SetBinding(Button.CommandProperty, new Binding("SelectTerminalCommand", source: BindingContext));
        useButton.SetBinding(Button.CommandParameterProperty, ".");

        var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        grid.Add(new VerticalStackLayout { Children = { address, serial } }, 0, 0);
        grid.Add(useButton, 1, 0);
        return new Border { Style = null, Padding = 12, Margin = new Thickness(16, 4), BackgroundColor = (Color)Resources["CardBackground"], Content = grid };
    }
}
