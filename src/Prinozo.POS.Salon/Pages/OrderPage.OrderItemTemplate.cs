/*
 * Builds the visual tree for one order line: a swipe view with right-side actions to delete the
 * line or change its price, around a padded grid that shows product name, technician name,
 * quantity and price. Labels bind to SaleOrderItemDto properties of the item's context, while the
 * swipe commands bind to the nearest OrderViewModel ancestor context.
 */
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Prinozo.POS.Salon.Pages;


public partial class OrderPage : ContentPage {
    private sealed partial class OrderItemTemplate {
		/// <summary>
		/// Each call creates a new tree, so every item gets its own controls; the root SwipeView is
		/// returned as object.
		/// </summary>
		internal object LoadDataTemplate() {
			var deleteItem = new SwipeItem {
				Text = "Delete",
				BackgroundColor = Colors.Red
			};
			// The command is on the page's OrderViewModel, not on the item, so the binding climbs
			// to the first ancestor whose binding context is that type.
			deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("RemoveOrderItemCommand",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OrderViewModel))));
			// "." passes the item's own binding context, the order line, as the command parameter.
			deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));

			var changePriceItem = new SwipeItem {
				Text = "Change price"
			};
			// The color comes from application resources; a missing "PrimaryDark" key makes the
			// lookup return null.
			changePriceItem.SetValue(SwipeItem.BackgroundColorProperty, FindResource("PrimaryDark"));
			changePriceItem.SetBinding(MenuItem.CommandProperty, new Binding("ChangePriceOrderItemCommand",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OrderViewModel))));
			changePriceItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));

			var rightItems = new SwipeItems {
				deleteItem,
				changePriceItem
			};

			var swipeView = new SwipeView {
				RightItems = rightItems
			};

			var outerGrid = new Grid {
				Padding = new Thickness(5)
			};

			// Column 0 takes the remaining width for the names, quantity and price size to their
			// content, and a fixed 5-unit column follows them.
			var itemGrid = new Grid {
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(new GridLength(5))),
				ColumnSpacing = 10
			};
			itemGrid.SetValue(VisualElement.BackgroundColorProperty, FindResource("Taupe"));

			var nameStack = new VerticalStackLayout {
				Padding = new Thickness(5, 0, 0, 0)
			};
			Grid.SetColumn(nameStack, 0);

			var productNameLabel = new Label {
				Padding = new Thickness(5),
				FontAttributes = FontAttributes.Bold,
				TextColor = Colors.White
			};
			productNameLabel.SetBinding(Label.TextProperty, new Binding(nameof(SaleOrderItemDto.ProductName)));
			nameStack.Children.Add(productNameLabel);

			var techUserNameLabel = new Label {
				Padding = new Thickness(5),
				FontAttributes = FontAttributes.Italic,
				TextColor = Colors.Yellow
			};
			techUserNameLabel.SetBinding(Label.TextProperty, new Binding(nameof(SaleOrderItemDto.TechUserName)));
			nameStack.Children.Add(techUserNameLabel);

			itemGrid.Children.Add(nameStack);

			var quantityLabel = new Label {
				TextColor = Colors.White,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(quantityLabel, 1);
			quantityLabel.SetBinding(Label.TextProperty, new Binding(nameof(SaleOrderItemDto.Quantity)));
			itemGrid.Children.Add(quantityLabel);

			var priceLabel = new Label {
				TextColor = Colors.White,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(priceLabel, 2);
			// For example, a Price of 12.5 displays as "$12.50".
			priceLabel.SetBinding(Label.TextProperty, new Binding(nameof(SaleOrderItemDto.Price), stringFormat: "${0:F2}"));
			itemGrid.Children.Add(priceLabel);

			outerGrid.Children.Add(itemGrid);
			swipeView.Content = outerGrid;
			return swipeView;
		}

		/// <summary>
		/// Returns null instead of throwing when there is no current application or the key is
		/// absent.
		/// </summary>
		private static object FindResource(string key) {
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
				return value;
			return null;
		}
    }
}
