/*
 * Builds the whole AI analytics dashboard in C# markup. InitializeComponent places a header bar in
 * row 0 of a two-row grid and a scrolling stack of cards in row 1. Each Build method returns one
 * self-contained card or grid, and BuildContentScroll fixes their top-to-bottom order. Page-level
 * bindings use typed getters on AIAnalyticsDashboardViewModel, so they only produce values when
 * the binding context is that view model. Inside the item templates, the getters target AIInsight
 * or AIRecommendation, because each item's binding context is the collection element. The services
 * panels borrow SalesAnalyticsPage.ServiceRevenueRowTemplate rather than defining their own row.
 */
using CommunityToolkit.Maui.Markup;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;
namespace Prinozo.POS.Salon.Pages;

public partial class AIAnalyticsDashboardPage : ContentPage
{
    /// <summary>
    /// The page: the header bar in row 0 and the scrolling cards in row 1. Shown modally, as its
    /// back button pops a modal page.
    /// </summary>
    private void InitializeComponent()
    {
        Shell.SetPresentationMode(this, PresentationMode.ModalAnimated);
        Content = new Grid { RowDefinitions = Rows.Define(Auto, Star) }.Children(BuildHeader(), BuildContentScroll());
    }

    /// <summary>
    /// Header bar with five columns: the back button, a star-width title, and three auto-width icon
    /// buttons for refresh, export and settings. The grid places itself in row 0 of the page grid
    /// through .Row(0), so InitializeComponent only has to add it as a child. The left Margin of 45
    /// shifts the whole bar right, and Padding 10 insets its buttons. The back button's command is
    /// created here and calls Navigation.PopModalAsync directly. The other three buttons take their
    /// commands from the view model, so what they do is decided there.
    /// </summary>
    private Grid BuildHeader() => new Grid
    {
        BackgroundColor = Color.FromArgb("#007BFF"),
        ColumnDefinitions =
        {
            new ColumnDefinition { Width = GridLength.Auto },   // Back button
            new ColumnDefinition { Width = GridLength.Star },   // Title
            new ColumnDefinition { Width = GridLength.Auto },   // Refresh button
            new ColumnDefinition { Width = GridLength.Auto },   // Export button
            new ColumnDefinition { Width = GridLength.Auto }    // Settings button
        }
    }
    .Row(0).Column(0).Padding(10).Margin(45, 0, 0, 0)
    .Children(
        new Button
        {
            Text = "←",
            TextColor = Colors.White,
            FontSize = 18,
            BackgroundColor = Colors.Transparent,
            Command = new Command(async () => await Navigation.PopModalAsync())
        }.Column(0),

        new Label
        {
            Text = "AI Analytics Dashboard",
            FontSize = 20,
            TextColor = Colors.White,
            VerticalTextAlignment = TextAlignment.Center
        }.Column(1),

        new Button
        {
            Text = "🔄",
            TextColor = Colors.White,
            FontSize = 18,
            BackgroundColor = Colors.Transparent
        }.Column(2).Bind(Button.CommandProperty,
                         getter: static (AIAnalyticsDashboardViewModel vm) => vm.RefreshAnalyticsCommand),

        new Button
        {
            Text = "📊",
            TextColor = Colors.White,
            FontSize = 18,
            BackgroundColor = Colors.Transparent
        }.Column(3).Bind(Button.CommandProperty,
                         getter: static (AIAnalyticsDashboardViewModel vm) => vm.ExportReportCommand),

        new Button
        {
            Text = "⚙️",
            TextColor = Colors.White,
            FontSize = 18,
            BackgroundColor = Colors.Transparent
        }.Column(4).Bind(Button.CommandProperty,
                         getter: static (AIAnalyticsDashboardViewModel vm) => vm.ShowSettingsCommand)
    );
    /// <summary>
    /// Vertical stack that sets the reading order of the dashboard, with 12 units between cards and
    /// 16 units of padding. The ScrollView assigns itself to row 1, the Star row, so it gets all
    /// height left under the header. The loading overlay is the first child of this stack, not a
    /// layer above it. While hidden it takes no space, and when IsLoading shows it, it pushes the
    /// other cards down instead of covering them. To change where a card appears, reorder it in
    /// this list.
    /// </summary>
    private ScrollView BuildContentScroll() => new ScrollView
    {
        Content = new VerticalStackLayout
        {
            Spacing = 12,
            Padding = 16,
            Children =
            {
                BuildLoadingOverlay(),
                BuildKeyMetricsGrid(),
                BuildDateRangeCard(),
                BuildAIInsightsCard(),
                BuildPredictiveAnalyticsCard(),
                BuildChartsGrid(),
                BuildCustomerAnalyticsGrid(),
                BuildRecommendedActionsCard(),
                BuildLastUpdatedLabel(),
            }
        }
    }.Row(1);

    /// <summary>
    /// Card with three equal-width tiles: current month revenue, predicted revenue and growth
    /// trend. Each tile pairs a fixed caption with a bold value taken straight from the view
    /// model's text property, so any formatting must already be done there. The growth trend value
    /// has two bindings: its text comes from GrowthTrend and its colour from GrowthTrendColor. The
    /// initial #1976D2 colour only shows until that colour binding supplies a value. The trailing
    /// 12-unit bottom margin adds to the stack's own 12-unit spacing.
    /// </summary>
    private View BuildPredictiveAnalyticsCard() => new Border
    {
        BackgroundColor = Colors.White,
        Padding = 16,
        Margin = new Thickness(0, 0, 0, 12),
        StrokeShape = new RoundRectangle { CornerRadius = 8 }
    }.Children(
        new VerticalStackLayout { Spacing = 12 }.Children(
            new Label
            {
                Text = "🔮 Predictive Analytics",
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromArgb("#343A40")
            },

            new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 12
            }.Children(
                new Border
                {
                    BackgroundColor = Color.FromArgb("#E3F2FD"),
                    Padding = 12,
                    StrokeShape = new RoundRectangle { CornerRadius = 8 }
                }.Column(0).Children(
                    new VerticalStackLayout { Spacing = 4 }.Children(
                        new Label
                        {
                            Text = "Current Month",
                            FontSize = 12,
                            TextColor = Color.FromArgb("#7F8C8D")
                        },
                        new Label
                        {
                            FontSize = 18,
                            FontAttributes = FontAttributes.Bold,
                            TextColor = Color.FromArgb("#1976D2")
                        }.Bind(Label.TextProperty,
                               getter: static (AIAnalyticsDashboardViewModel vm) => vm.CurrentMonthRevenue)
                    )
                ),

                new Border
                {
                    BackgroundColor = Color.FromArgb("#E8F5E8"),
                    Padding = 12,
                    StrokeShape = new RoundRectangle { CornerRadius = 8 }
                }.Column(1).Children(
                    new VerticalStackLayout { Spacing = 4 }.Children(
                        new Label
                        {
                            Text = "Predicted Revenue",
                            FontSize = 12,
                            TextColor = Color.FromArgb("#7F8C8D")
                        },
                        new Label
                        {
                            FontSize = 18,
                            FontAttributes = FontAttributes.Bold,
                            TextColor = Color.FromArgb("#388E3C")
                        }.Bind(Label.TextProperty,
                               getter: static (AIAnalyticsDashboardViewModel vm) => vm.PredictedRevenue)
                    )
                ),

                new Border
                {
                    BackgroundColor = Color.FromArgb("#FFF3E0"),
                    Padding = 12,
                    StrokeShape = new RoundRectangle { CornerRadius = 8 }
                }.Column(2).Children(
                    new VerticalStackLayout { Spacing = 4 }.Children(
                        new Label
                        {
                            Text = "Growth Trend",
                            FontSize = 12,
                            TextColor = Color.FromArgb("#7F8C8D")
                        },
                        new Label
                        {
                            FontSize = 18,
                            FontAttributes = FontAttributes.Bold,
                            TextColor = Color.FromArgb("#1976D2")
                        }.Bind(Label.TextProperty,
                               getter: static (AIAnalyticsDashboardViewModel vm) => vm.GrowthTrend)
                         .Bind(Label.TextColorProperty,
                               getter: static (AIAnalyticsDashboardViewModel vm) => vm.GrowthTrendColor)
                    )
                )
            )
        )
    );

    /// <summary>
    /// Card that lists the view model's RecommendedActions, one row per element, with a small
    /// 8-unit left indent. The DataTemplate factory runs once for each row the CollectionView
    /// creates, so every row gets its own grid and labels. In the item template, bindings resolve
    /// against the AIRecommendation element, not the page view model. That means view-model
    /// properties cannot be reached from inside a row without a different source.
    /// </summary>
    private View BuildRecommendedActionsCard() => new Border
    {
        BackgroundColor = Colors.White,
        Padding = 16,
        Margin = new Thickness(0, 0, 0, 12),
        StrokeShape = new RoundRectangle { CornerRadius = 8 }
    }.Children(
        new VerticalStackLayout { Spacing = 12 }.Children(
            new Label
            {
                Text = "💡 Recommended Actions",
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromArgb("#343A40")
            },

            new CollectionView { Margin = new Thickness(8, 0, 0, 0) }
               .Bind(ItemsView.ItemsSourceProperty,
                     getter: static (AIAnalyticsDashboardViewModel vm) => vm.RecommendedActions)
               .ItemTemplate(new DataTemplate(() =>
               {
                   // Fixed 32-unit first column for the icon, so every row's title and description
                   // start at the same left edge whatever the icon glyph's width. The second
                   // column takes the rest of the row.
                   Grid grid = new()
                   {
                       ColumnDefinitions =
                       {
                           new ColumnDefinition { Width = 32 },
                           new ColumnDefinition { Width = GridLength.Star }
                       }
                   };
                   // Children returns the grid itself, so it becomes the row's root. The icon
                   // label is centred both ways inside its 32-unit cell. Title and description sit
                   // in a two-unit-spaced stack in column 1, and the row's height follows the
                   // taller of the two columns.
                   return grid.Children(
                       new Label
                       {
                           FontSize = 20,
                           HorizontalOptions = LayoutOptions.Center,
                           VerticalOptions = LayoutOptions.Center
                       }.Bind(Label.TextProperty,
                              getter: static (AIRecommendation recommendation) => recommendation.Icon)
                        .Column(0),

                       new VerticalStackLayout { Spacing = 2 }.Column(1).Children(
                           new Label
                           {
                               FontSize = 12,
                               FontAttributes = FontAttributes.Bold,
                               TextColor = Color.FromArgb("#343A40")
                           }.Bind(Label.TextProperty,
                                  getter: static (AIRecommendation recommendation) => recommendation.Title),

                           new Label
                           {
                               FontSize = 12,
                               TextColor = Color.FromArgb("#7F8C8D")
                           }.Bind(Label.TextProperty,
                                  getter: static (AIRecommendation recommendation) => recommendation.Description)
                       )
                   );
               }))
        )
    );

    /// <summary>
    /// Small centred footer at the end of the stack. It shows the view model's LastUpdated text as
    /// given, with no formatting added here.
    /// </summary>
    private Label BuildLastUpdatedLabel() => new Label
    {
        FontSize = 10,
        TextColor = Color.FromArgb("#6C757D"),
        HorizontalOptions = LayoutOptions.Center
    }.Bind(Label.TextProperty,
           getter: static (AIAnalyticsDashboardViewModel vm) => vm.LastUpdated);

    /// <summary>
    /// Three-column, two-row grid of customer tiles. Both rows use Auto height, so each row is as
    /// tall as its tallest tile: for example, the At Risk tile, with its caption and button, sets
    /// the height of row 0. Only five tiles are placed, so cell column 2, row 1 stays empty. The At
    /// Risk tile alone has a Margin of 8, which makes it smaller inside its cell than its
    /// neighbours. On the Avg Lifetime Value tile, the .TextColor call runs after the initializer,
    /// so its value shows in #1976D2, not #DC3545.
    /// </summary>
    private Grid BuildCustomerAnalyticsGrid() => new Grid
    {
        ColumnDefinitions =
              {
                  new ColumnDefinition { Width = GridLength.Star },
                  new ColumnDefinition { Width = GridLength.Star },
                  new ColumnDefinition { Width = GridLength.Star }
              },
        RowDefinitions =
              {
                  new RowDefinition { Height = GridLength.Auto },
                  new RowDefinition { Height = GridLength.Auto }
              },
        ColumnSpacing = 12,
        RowSpacing = 12,
        Margin = new Thickness(0, 0, 0, 12)
    }.Children(
        new Border { BackgroundColor = Colors.White, Padding = 8, StrokeShape = new RoundRectangle { CornerRadius = 8 } }.Column(0).Row(0).Children(
            new VerticalStackLayout { Spacing = 4 }.Children(
                new Label
                {
                    Text = "Regular Customers",
                    FontSize = 12,
                    TextColor = Color.FromArgb("#6C757D")
                },
                new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromArgb("#007BFF")
                }.Bind(Label.TextProperty,
                       getter: static (AIAnalyticsDashboardViewModel vm) => vm.RegularCustomers)
            )
        ),
        new Border { BackgroundColor = Colors.White, Padding = 8, StrokeShape = new RoundRectangle { CornerRadius = 8 } }.Column(1).Row(0).Children(
            new VerticalStackLayout { Spacing = 4 }.Children(
                new Label
                {
                    Text = "New Customers",
                    FontSize = 12,
                    TextColor = Color.FromArgb("#6C757D")
                },
                new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromArgb("#28A745")
                }.Bind(Label.TextProperty,
                       getter: static (AIAnalyticsDashboardViewModel vm) => vm.NewCustomers),

                new Label
                {
                    Text = "This period",
                    FontSize = 10,
                    TextColor = Color.FromArgb("#6C757D")
                }
            )
        ),
        new Border { BackgroundColor = Colors.White, Padding = 8, Margin = 8, StrokeShape = new RoundRectangle { CornerRadius = 8 } }.Column(2).Row(0).Children(
            new VerticalStackLayout { Spacing = 4 }.Children(
                new Label
                {
                    Text = "At Risk",
                    FontSize = 12,
                    TextColor = Color.FromArgb("#6C757D")
                },
                new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromArgb("#DC3545")
                }.Bind(Label.TextProperty,
                              getter: static (AIAnalyticsDashboardViewModel vm) => vm.ChurnRiskCustomers),

                new Label
                {
                    Text = "Churn risk",
                    FontSize = 10,
                    TextColor = Color.FromArgb("#6C757D")
                },
                new Button
                {
                    Text = "View Details",
                    FontSize = 10,
                    Padding = new Thickness(4, 2),
                    TextColor = Colors.White,
                    BackgroundColor = Color.FromArgb("#DC3545"),
                    CornerRadius = 8
                }.Bind(Button.CommandProperty,
                       getter: static (AIAnalyticsDashboardViewModel vm) => vm.ViewChurnDetailsCommand)
            )
        ),
        new Border { BackgroundColor = Colors.White, Padding = 8, StrokeShape = new RoundRectangle { CornerRadius = 8 } }.Column(0).Row(1).Children(
            new VerticalStackLayout { Spacing = 4 }.Children(
                new Label
                {
                    Text = "Retention Rate",
                    FontSize = 12,
                    TextColor = Color.FromArgb("#6C757D")
                },
                new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromArgb("#F57C00")
                }.Bind(Label.TextProperty,
                       getter: static (AIAnalyticsDashboardViewModel vm) => vm.RetentionRate)
            )
        ),
        new Border() { BackgroundColor = Colors.White, Padding = 8, StrokeShape = new RoundRectangle { CornerRadius = 8 } }.Column(1).Row(1).Children(
            new VerticalStackLayout { Spacing = 4 }.Children(
                new Label
                {
                    Text = "Avg Lifetime Value",
                    FontSize = 12,
                    TextColor = Color.FromArgb("#6C757D")
                },
                new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromArgb("#DC3545")
                }.Bind(Label.TextProperty,
                                                       getter: static (AIAnalyticsDashboardViewModel vm) => vm.AverageLifetimeValue)
                                                .TextColor(Color.FromArgb("#1976D2")),

                new Label
                {
                    Text = "High-value customers",
                    FontSize = 10,
                    TextColor = Color.FromArgb("#6C757D")
                }
            )
        )
    );

    /// <summary>
    /// Two side-by-side panels, each 400 units high, for TopServices and DecliningServices. The
    /// fixed height keeps each CollectionView inside a bounded box within the page ScrollView, so a
    /// long list scrolls inside its own panel. Both lists show each service's name and revenue with
    /// the sales analytics page's service row. Only the right panel has a Margin of 8, so the two
    /// panels differ slightly in size.
    /// </summary>
    private View BuildChartsGrid() => new Grid
    {
        ColumnDefinitions =
              {
                  new ColumnDefinition { Width = GridLength.Star },
                  new ColumnDefinition { Width = GridLength.Star }
              },
        ColumnSpacing = 12,
        Margin = new Thickness(0, 0, 0, 12)
    }.Children(
        new Border { HeightRequest = 400, BackgroundColor = Colors.White, Padding = 0, StrokeShape = new RoundRectangle { CornerRadius = 8 } }.Column(0).Children(
            new CollectionView().Bind(ItemsView.ItemsSourceProperty,
                          getter: static (AIAnalyticsDashboardViewModel vm) => vm.TopServices)
                .ItemTemplate(new DataTemplate(new SalesAnalyticsPage.ServiceRevenueRowTemplate().LoadDataTemplate))
        ),
        new Border { HeightRequest = 400, BackgroundColor = Colors.White, Padding = 0, Margin = 8, StrokeShape = new RoundRectangle { CornerRadius = 8 } }.Column(1).Children(
            new CollectionView().Bind(ItemsView.ItemsSourceProperty,
                          getter: static (AIAnalyticsDashboardViewModel vm) => vm.DecliningServices)
                .ItemTemplate(new DataTemplate(new SalesAnalyticsPage.ServiceRevenueRowTemplate().LoadDataTemplate))
        )
    );

    /// <summary>
    /// Card for the view model's KeyInsights, shown two per line by a vertical GridItemsLayout with
    /// Span 2 and no spacing between items. Spacing comes instead from each item grid's own 8-unit
    /// margin. In the template, bindings target the AIInsight element. Each insight supplies its
    /// own CallToAction text, ActionCommand and, through GetColor, the button colour. The button
    /// therefore runs a command held by the insight, not one on the page view model.
    /// </summary>
    private View BuildAIInsightsCard() => new Border
    {
        BackgroundColor = Colors.White,
        Padding = 12,
        Margin = new Thickness(0, 0, 0, 12),
        StrokeShape = new RoundRectangle { CornerRadius = 8 }
    }.Children(
        new VerticalStackLayout { Spacing = 12 }.Children(
            new Label
            {
                Text = "🧠 AI Insights",
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromArgb("#343A40")
            },
            new CollectionView 
            {
                Margin = new Thickness(8,0,0,0),
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical){ Span = 2, HorizontalItemSpacing = 0, VerticalItemSpacing = 0}
            }.Bind(ItemsView.ItemsSourceProperty,
                          getter: static (AIAnalyticsDashboardViewModel vm) => vm.KeyInsights)
                     .ItemTemplate(new DataTemplate(() =>
                     {
                         // Item grid of four fixed 32-unit rows, so every insight has the same
                         // height: 4 × 32 = 128 units plus 12 padding on each side, giving 152,
                         // then the 8-unit margin outside that. The rows do not grow with their
                         // content, so the title and description each get only 32 units of height.
                         // Column 0 is 32 units wide for the icon.
                         Grid grid = new()
                         {
                             Margin = new Thickness(8),
                             Padding = 12,
                             ColumnDefinitions =
                             {
                                new ColumnDefinition { Width = 32 },
                                new ColumnDefinition { Width = GridLength.Star }
                             },
                              RowDefinitions =
                             {
                                   new RowDefinition { Height = 32 },  // for icon or status
                                   new RowDefinition { Height = 32 },  // for title
                                   new RowDefinition { Height = 32 },  // for description
                                   new RowDefinition { Height = 32 }   // for CTA button
                             }
                         };

                         // The icon has no Column call, so it sits in column 0 of row 0, and
                         // column 1 of that row stays empty. Title, description and button each
                         // span both columns, so they use the full item width. The button's
                         // vertical 2-unit margin keeps it inside its 32-unit row.
                         return grid.Children(

                             new Label
                             {
                                 FontSize = 20,
                                 VerticalOptions = LayoutOptions.Center
                             }.Bind(Label.TextProperty,
                              getter: static (AIInsight insight) => insight.Icon)
                              .Row(0),

                             new Label
                             {
                                 FontSize = 12,
                                 FontAttributes = FontAttributes.Bold,
                                 TextColor = Color.FromArgb("#343A40"),
                                 VerticalOptions = LayoutOptions.Center
                             }.Bind(Label.TextProperty,
                              getter: static (AIInsight insight) => insight.Title)
                              .Row(1).ColumnSpan(2),

                             new Label
                             {
                                 FontSize = 12,
                                 TextColor = Color.FromArgb("#6C757D"),
                                 VerticalOptions = LayoutOptions.Center
                             }.Bind(Label.TextProperty,
                              getter: static (AIInsight insight) => insight.Description)
                              .Row(2).ColumnSpan(2),

                             new Button
                             {
                                 FontSize = 12,
                                 Margin = new Thickness(0,2 ),
                                 Padding = new Thickness(4,2 ),
                                 TextColor = Colors.White,
                                 CornerRadius = 8,
                                 VerticalOptions = LayoutOptions.Center
                             }.Bind(Button.BackgroundColorProperty,
                              getter: static (AIInsight insight) => insight.GetColor())
                              .Bind(Button.TextProperty,
                              getter: static (AIInsight insight) => insight.CallToAction)
                              .Bind(Button.CommandProperty,
                              getter: static (AIInsight insight) => insight.ActionCommand)
                              .Row(3).ColumnSpan(2)
                         );
                     }))
        )
    );
    /// <summary>
    /// Loading panel with a 70 percent opaque black background. It starts hidden and then follows
    /// IsLoading. Its ActivityIndicator is always running, but it is only seen when the panel is
    /// visible. ProgressBar.Progress is a value from 0 to 1, so LoadingProgress must use that
    /// range: 0.5 fills half the bar. The elapsed-time label has its own IsLoading binding as well.
    /// Because its parent panel is already hidden whenever IsLoading is false, the label only
    /// matters while loading.
    /// </summary>
    private Grid BuildLoadingOverlay() => new Grid
    {
        BackgroundColor = Color.FromRgba(0, 0, 0, 0.7),
        IsVisible = false
    }
    .Bind(VisualElement.IsVisibleProperty,
          getter: static (AIAnalyticsDashboardViewModel vm) => vm.IsLoading)
    .Children(
        new Border
        {
            BackgroundColor = Colors.White,
            Padding = 24,
            StrokeShape = new RoundRectangle { CornerRadius = 12 },
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        }.Children(
            new VerticalStackLayout { Spacing = 20 }.Children(
                new ActivityIndicator { IsRunning = true },
                new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 16,
                    TextColor = Colors.Black
                }.Bind(Label.TextProperty,
                          getter: static (AIAnalyticsDashboardViewModel vm) => vm.LoadingMessage),
                new ProgressBar().Bind(ProgressBar.ProgressProperty,
                          getter: static (AIAnalyticsDashboardViewModel vm) => vm.LoadingProgress),
                new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 12,
                    TextColor = Color.FromArgb("#6C757D"),
                    IsVisible = false
                }.Bind(Label.TextProperty,
                          getter: static (AIAnalyticsDashboardViewModel vm) => vm.ElapsedTime)
                .Bind(VisualElement.IsVisibleProperty,
                          getter: static (AIAnalyticsDashboardViewModel vm) => vm.IsLoading)
            )
        )
    );
    /// <summary>
    /// Three equal tiles for total revenue, growth rate and customer retention, with 12 units
    /// between them. The grid's single implicit row fits the tallest tile. The retention tile has
    /// no third caption line, so it is shorter than the other two and leaves space below it. Each
    /// value label shows the bound view-model text as it is.
    /// </summary>
    private View BuildKeyMetricsGrid() => new Grid
    {
        Margin = new Thickness(0, 0, 0, 12),
        ColumnDefinitions =
        {
            new ColumnDefinition { Width = GridLength.Star },
            new ColumnDefinition { Width = GridLength.Star },
            new ColumnDefinition { Width = GridLength.Star }
        },
        ColumnSpacing = 12
    }.Children(

        new Border
        {
            BackgroundColor = Colors.White,
            Padding = 12,
            StrokeShape = new RoundRectangle { CornerRadius = 8 }
        }.Column(0).Children(
            new VerticalStackLayout { Spacing = 4 }.Children(
                new Label
                {
                    Text = "Total Revenue",
                    FontSize = 12,
                    TextColor = Color.FromArgb("#7F8C8D")
                },
                new Label
                {
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromArgb("#28A745")
                }.Bind(Label.TextProperty,
                       getter: static (AIAnalyticsDashboardViewModel vm) => vm.TotalRevenue),
                new Label
                {
                    Text = "Period total",
                    FontSize = 10,
                    TextColor = Color.FromArgb("#6C757D")
                }
            )
        ),

        new Border
        {
            BackgroundColor = Colors.White,
            Padding = 12,
            StrokeShape = new RoundRectangle { CornerRadius = 8 }
        }.Column(1).Children(
            new VerticalStackLayout { Spacing = 4 }.Children(
                new Label
                {
                    Text = "Growth Rate",
                    FontSize = 12,
                    TextColor = Color.FromArgb("#7F8C8D")
                },
                new Label
                {
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromArgb("#007BFF")
                }.Bind(Label.TextProperty,
                       getter: static (AIAnalyticsDashboardViewModel vm) => vm.GrowthRate),
                new Label
                {
                    Text = "vs previous period",
                    FontSize = 10,
                    TextColor = Color.FromArgb("#6C757D")
                }
            )
        ),

        new Border
        {
            BackgroundColor = Colors.White,
            Padding = 12,
            StrokeShape = new RoundRectangle { CornerRadius = 8 }
        }.Column(2).Children(
            new VerticalStackLayout { Spacing = 4 }.Children(
                new Label
                {
                    Text = "Customer Retention",
                    FontSize = 12,
                    TextColor = Color.FromArgb("#7F8C8D")
                },
                new Label
                {
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromArgb("#F57C00")
                }.Bind(Label.TextProperty,
                       getter: static (AIAnalyticsDashboardViewModel vm) => vm.CustomerRetentionRate)
            )
        )
    );
    /// <summary>
    /// Period selector: two star-width date columns and an Auto column for the Update button. The
    /// Auto column is 96 units wide, from the 80-unit button plus 8 units of margin on each side.
    /// Each DatePicker binding has a setter, so picking a date writes StartDate or EndDate back
    /// into the view model. Update only runs UpdateAnalyticsCommand. This layout itself does not
    /// check one date against the other; any check, and the reload, happens in that command.
    /// </summary>
    private View BuildDateRangeCard() => new Border
    {
        BackgroundColor = Colors.White,
        Padding = 16,
        Margin = new Thickness(0, 0, 0, 12),
        StrokeShape = new RoundRectangle { CornerRadius = 8 }
    }.Children(
        new VerticalStackLayout { Spacing = 12 }.Children(
            new Label
            {
                Text = "Analytics Period",
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromArgb("#343A40")
            },

            new Grid
            {
                RowDefinitions = Rows.Define(Auto),
                ColumnDefinitions = Columns.Define(Star, Star, Auto),
                ColumnSpacing = 12
            }.Children(

                new VerticalStackLayout { Spacing = 4 }
                .Children(
                    new Label
                    {
                        Text = "Start Date",
                        FontSize = 12,
                        TextColor = Color.FromArgb("#7F8C8D")
                    },

                    new DatePicker().Bind(DatePicker.DateProperty,
                        getter: static (AIAnalyticsDashboardViewModel vm) => vm.StartDate,
                        setter: static (AIAnalyticsDashboardViewModel vm, DateTime date) => vm.StartDate = date)
                )
                .Column(0),

                new VerticalStackLayout { Spacing = 4 }
                .Children(
                    new Label
                    {
                        Text = "End Date",
                        FontSize = 12,
                        TextColor = Color.FromArgb("#7F8C8D")
                    },

                    new DatePicker().Bind(DatePicker.DateProperty,
                        getter: static (AIAnalyticsDashboardViewModel vm) => vm.EndDate,
                        setter: static (AIAnalyticsDashboardViewModel vm, DateTime date) => vm.EndDate = date)
                )
                .Column(1),

                new Button
                {
                    Text = "Update",
                    FontSize = 12,
                    Margin = new Thickness(8, 0),
                    HeightRequest = 40,
                    WidthRequest = 80,
                    BackgroundColor = Color.FromArgb("#007BFF"),
                    TextColor = Colors.White,
                    CornerRadius = 8
                }
                .Bind(Button.CommandProperty,
                      getter: static (AIAnalyticsDashboardViewModel vm) => vm.UpdateAnalyticsCommand)
                .Column(2)
            )
        )
    );
}
