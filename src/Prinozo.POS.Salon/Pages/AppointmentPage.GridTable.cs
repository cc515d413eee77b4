/*
 * Declares the appointment page's reusable views and recurring-pattern state as readonly field
 * initializers, so each page instance builds them once at construction. Header components carry
 * fixed labels, while the cell components set only alignment and have no text here. A scroll view
 * and two stack layouts act as containers, and the recurring-pattern controls start hidden.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Maui.Markup;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace Prinozo.POS.Salon.Pages;

public partial class AppointmentPage : ContentPage
{
	#region Grid Component Definitions

	#region Table Column Headers
	/// <summary>
	/// The visible heading comes from Text, not the field name: this field shows the customer
	/// heading, colFname the time heading and colLname the status heading.
	/// </summary>
	readonly GridComponent colTitle = new GridComponent
	{
		Text = "👤 Customer",
		HorizontalOptions = LayoutOptions.Start
	};

	readonly GridComponent colFname = new GridComponent
	{
		Text = "📅 Time",
		HorizontalOptions = LayoutOptions.Start
	};

	readonly GridComponent colLname = new GridComponent
	{
		Text = "✓ Status",
		HorizontalOptions = LayoutOptions.Start
	};

	/// <summary>
	/// Empty Text leaves this fourth header cell blank.
	/// </summary>
	readonly GridComponent colAddress = new GridComponent
	{
		Text = "",
		HorizontalOptions = LayoutOptions.Start
	};
	#endregion

	#region Table Cell Components
	/// <summary>
	/// Cell components are created with alignment only; no Text is set at construction.
	/// </summary>
	readonly GridComponent customerName = new GridComponent
	{
		HorizontalOptions = LayoutOptions.Start
	};

	readonly GridComponent startTime = new GridComponent
	{
		HorizontalOptions = LayoutOptions.Start
	};

	readonly GridComponent status = new GridComponent
	{
		HorizontalOptions = LayoutOptions.Start
	};

	/// <summary>
	/// Negative padding of 6 on every side pulls the larger muted glyph outward, shrinking the
	/// space it takes in its cell.
	/// </summary>
	readonly GridComponent detailIcon = new GridComponent
	{
		Text = "⋮",
		TextColor = SalonTheme.Colors.TextMuted,
		FontSize = 18,
		Padding = new Thickness(-6),
		VerticalOptions = LayoutOptions.Start
	};
	#endregion

	#endregion

	/// <summary>
	/// Being expression-bodied, this reads CurrentTempSupplier on every access rather than caching
	/// it, and it can be null.
	/// </summary>
	static CustomerDto? tmpSupplier => CurrentTempSupplier;

	#region UI Components

	readonly ScrollView grdTable = new ScrollView
	{
		VerticalOptions = LayoutOptions.Fill,
		Orientation = ScrollOrientation.Vertical
	};

	readonly VerticalStackLayout mainLayout = new()
	{
		HorizontalOptions = LayoutOptions.Center,
		BackgroundColor = Colors.Transparent
	};

	readonly VerticalStackLayout supplierSummaryGrid = new VerticalStackLayout()
	{
		HorizontalOptions = LayoutOptions.Fill,
		Spacing = 10,
	};
	#endregion

	#region Recurring Pattern Definitions

	// Recurring pattern state
	readonly List<string> selectedDaysOfWeek = new();
	/// <summary>
	/// Null means no start date has been chosen yet; the end date works the same way.
	/// </summary>
	DateTime? recurringStartDate = null;
	DateTime? recurringEndDate = null;
	string recurringPatternType = "";

	// Recurring pattern grids
	readonly VerticalStackLayout weeklyDaysContainer = new()
	{
		IsVisible = false,
		Spacing = 5
	};

	readonly StackLayout dayOfWeekButtonsLayout = new()
	{
		Orientation = StackOrientation.Horizontal,
		Spacing = 5,
		Margin = new Thickness(0, 5)
	};

	// Day of month picker for monthly patterns
	readonly Picker dayOfMonthPicker = new()
	{
		Title = "Select day",
		IsVisible = false
	};

	#endregion

	#region Tab Button Components
	/// <summary>
	/// All five tab buttons share the "StatusBtn" style class, so they look alike.
	/// </summary>
	private readonly Button displayTodaysBtn = new Button
	{
		Text = "Today",
		StyleClass = new[] { "StatusBtn" }
	};

	private readonly Button displayCalendarBtn = new Button
	{
		Text = "Calendar",
		StyleClass = new[] { "StatusBtn" }
	};

	private readonly Button displayComingBtn = new Button
	{
		Text = "Coming",
		StyleClass = new[] { "StatusBtn" }
	};

	private readonly Button displayPastBtn = new Button
	{
		Text = "Past",
		StyleClass = new[] { "StatusBtn" }
	};

	private readonly Button displayCancelledBtn = new Button
	{
		Text = "Cancelled",
		StyleClass = new[] { "StatusBtn" }
	};
	#endregion
}
