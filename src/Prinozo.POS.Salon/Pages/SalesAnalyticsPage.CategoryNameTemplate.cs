/*
 * Builds, for each item of a bound list, a padded transparent stack holding one white word-wrapped
 * label that shows the item itself as text.
 */
namespace Prinozo.POS.Salon.Pages
{
public partial class SalesAnalyticsPage : global::Microsoft.Maui.Controls.ContentPage {

	private sealed class CategoryNameTemplate {

		internal object LoadDataTemplate() {
			global::Microsoft.Maui.Controls.StackLayout container = new global::Microsoft.Maui.Controls.StackLayout {
				Padding = new global::Microsoft.Maui.Thickness(5.0),
				BackgroundColor = global::Microsoft.Maui.Graphics.Colors.Transparent
			};
			global::Microsoft.Maui.Controls.Label lblCategoryName = new global::Microsoft.Maui.Controls.Label {
				FontSize = 14.0,
				LineBreakMode = global::Microsoft.Maui.LineBreakMode.WordWrap,
				TextColor = global::Microsoft.Maui.Graphics.Colors.White
			};
			// The path "." binds to the whole binding context, so the label shows each item's
			// string form rather than one of its properties.
			lblCategoryName.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("."));
			container.Children.Add(lblCategoryName);
			return container;
		}
	}
}
}
