/*
 * Builds a bordered cell for each calendar day item, showing the day number, an appointment count
 * and a stack of that day's appointments. Triggers style today's cell and days outside the shown
 * month.
 */
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class AppointmentPage : ContentPage
{
	/// <summary>
	/// Being static, one template serves every page instance, and the factory lambda runs once per
	/// created cell, so each day gets its own controls.
	/// </summary>
	private static readonly DataTemplate CalendarDayTemplate = new DataTemplate(() =>
	{
		var cell = new Border
		{
			Padding = new Thickness(4),
			StrokeThickness = 1
		};

		var tap = new TapGestureRecognizer();
		// Binding "." passes the whole day object as the tap's parameter.
		tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
		cell.GestureRecognizers.Add(tap);

		var todayTrigger = new DataTrigger(typeof(Border))
		{
			Binding = new Binding(nameof(CalendarDay.IsToday)),
			Value = true
		};
		// Today's cell gets a border thickness of 2 instead of the default 1.
		todayTrigger.Setters.Add(new Setter { Property = Border.StrokeThicknessProperty, Value = 2.0 });
		cell.Triggers.Add(todayTrigger);

		var dayLabel = new Label
		{
			FontAttributes = FontAttributes.Bold
		};
		dayLabel.SetBinding(BindingContextProperty, new Binding("."));
		dayLabel.SetBinding(Label.TextProperty, new Binding(nameof(CalendarDay.DayNumber)));

		var otherMonthTrigger = new DataTrigger(typeof(Label))
		{
			Binding = new Binding(nameof(CalendarDay.IsCurrentMonth)),
			Value = false
		};
		// Days outside the current month are dimmed to 40 percent opacity.
		otherMonthTrigger.Setters.Add(new Setter { Property = OpacityProperty, Value = 0.4 });
		dayLabel.Triggers.Add(otherMonthTrigger);

		var appointmentsLayout = new VerticalStackLayout { Spacing = 2 };
		appointmentsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(CalendarDay.Appointments)));

		var countLabel = new Label
		{
			FontSize = 10
		};
		// Shows the list's Count as bare text, for example "3".
		countLabel.SetBinding(Label.TextProperty, new Binding("Appointments.Count"));

		cell.Content = new VerticalStackLayout
		{
			Spacing = 2,
			Children = { dayLabel, countLabel, appointmentsLayout }
		};

		return cell;
	});
}
