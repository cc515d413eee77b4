/*
 * Builds a button per quick reply that shows the reply's text and sends that reply through the
 * chat view model's send command when tapped.
 */
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.ViewModels;
using System.Runtime.CompilerServices;

namespace Prinozo.POS.Salon.Pages;

public partial class SupportChatPage : ContentPage
{
	private static DataTemplate CreateQuickReplyTemplate() => new DataTemplate(() =>
	{
		var button = new Button
		{
			TextColor = Colors.Black,
			FontSize = 12d,
			CornerRadius = 15,
			Padding = new Thickness(15d, 8d)
		};

		button.SetBinding(Button.TextProperty, new Binding(nameof(QuickReply.Text)));
		// The item's own context holds only the reply, so the command is looked up on the nearest
		// ancestor context of the view model type.
		button.SetBinding(Button.CommandProperty, new Binding(
			nameof(SupportChatViewModel.SendQuickReplyCommand),
			source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SupportChatViewModel))));
		// The self path passes the whole bound reply item as the command parameter.
		button.SetBinding(Button.CommandParameterProperty, new Binding(Binding.SelfPath));
		// Stays linked to the "Primary" resource, so the background follows any later change to
		// it.
		button.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");

		return button;
	});
}
