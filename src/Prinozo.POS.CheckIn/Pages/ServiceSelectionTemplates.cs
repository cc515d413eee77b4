using Microsoft.Maui.Controls.Shapes;
using Prinozo.POS.CheckIn.ViewModels;

namespace Prinozo.POS.CheckIn.Pages
{
    /// <summary>
    /// A category tab (service mode): the CollectionView's single selection picks the category.
    /// </summary>
    internal class CategoryTabTemplate
    {
        internal ServiceSelectionPage root = null!;
        internal object[] parentValues = null!;

        internal object LoadDataTemplate()
        {
            var name = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold, TextColor = Colors.White };
            name.SetBinding(Label.TextProperty, new Binding("Name"));
            var tab = new Border
            {
                Padding = new Thickness(20, 10),
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(6) },
                Content = name
            };
            tab.SetDynamicResource(VisualElement.BackgroundColorProperty, "Theme");
            return tab;
        }
    }

    /// <summary>
    /// A service card (service mode): tapping it adds or removes the service.
    /// </summary>
    internal class ServiceItemTemplate
    {
        internal ServiceSelectionPage root = null!;
        internal object[] parentValues = null!;

        internal object LoadDataTemplate() =>
            SelectionCard.Create(root, "ToggleServiceCommand", (root.BindingContext as ServiceSelectionViewModel)?.SelectedServices, "Price", "{0:C}");
    }

    /// <summary>
    /// A category card (category-only mode): tapping it adds or removes the category.
    /// </summary>
    internal class CategorySelectionTemplate
    {
        internal ServiceSelectionPage root = null!;
        internal object[] parentValues = null!;

        internal object LoadDataTemplate() =>
            SelectionCard.Create(root, "ToggleCategoryCommand", (root.BindingContext as ServiceSelectionViewModel)?.SelectedCategories, "Services.Count", "{0} services");
    }

    internal static class SelectionCard
    {
        /// <summary>
        /// A card with the item's name and detail, coloured when the item is in the selected
        /// collection, that runs the toggle command with the item when tapped.
        /// </summary>
        internal static Border Create(ServiceSelectionPage root, string toggleCommand, object? selected, string detailPath, string detailFormat)
        {
            var name = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold, TextColor = Colors.Black };
            name.SetBinding(Label.TextProperty, new Binding("Name"));
            var detail = new Label { FontSize = 14, TextColor = Color.FromArgb("#6C757D") };
            detail.SetBinding(Label.TextProperty, new Binding(detailPath, stringFormat: detailFormat));

            var card = new Border
            {
                Padding = new Thickness(15),
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) },
                Content = new VerticalStackLayout { Spacing = 4, Children = { name, detail } }
            };
            card.SetBinding(VisualElement.BackgroundColorProperty, new MultiBinding // the collection's Count is told of every Toggle and Clear All
            {
                Bindings = { new Binding("."), new Binding("Count", source: selected) },
                Converter = (IMultiValueConverter)root.Resources["IsItemInCollectionConverter"], ConverterParameter = selected
            });

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + toggleCommand, source: root));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            card.GestureRecognizers.Add(tap);
            return card;
        }
    }
}
