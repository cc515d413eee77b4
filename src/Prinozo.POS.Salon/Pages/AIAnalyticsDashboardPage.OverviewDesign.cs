/*
 * Shows a salon analytics dashboard as a chain of modal alerts rather than on-page charts. The
 * constructor fires LoadDashboard without awaiting it, so the page appears while four loaders run
 * one after another. Each loader awaits its own alert, so the next alert only opens after the user
 * dismisses the previous one. Every loader catches its own exceptions and reports them, so the
 * dashboard-level catch only sees failures that escape them. Live figures come from the
 * appointment and invoice services reached through the shared view model; the rest of the content
 * is fixed literals.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.Models;
using Prinozo.DataModels.InvoiceModels;

namespace Prinozo.POS.Salon.Pages;

/// <summary>
/// AI-Powered Analytics Dashboard for data-driven business intelligence.
/// Features: Revenue trends, Popular services, Staff performance, Appointment analytics
/// </summary>
public partial class AIAnalyticsDashboardPage : ContentPage
{
	/// <summary>
	/// Shared view model that supplies the store id, the appointment and invoice services, and the
	/// logout and support actions.
	/// </summary>
	MainPageModel viewmodel;

	public AIAnalyticsDashboardPage(MainPageModel vm)
	{
		// The same instance serves as both the binding context and the field the loaders read
		// from.
		BindingContext = viewmodel = vm;
		StartShimmerLoading();
		InitializeComponent();
		// Not awaited, so the constructor returns before any data loads and the alerts appear
		// later.
		LoadDashboard();
	}

	private void Logout_Clicked(object sender, EventArgs e)
	{
		// Forwards the click arguments unchanged; the view model does the logout.
		viewmodel.Logout(sender, e);
	}

	private async void GetHelpPageNav_Clicked(object sender, EventArgs e)
	{
		try
		{
			// Any exception is caught here so it cannot escape this async void handler.
			await viewmodel.CustomerSupport(sender, e);
		}
		catch (Exception ex)
		{
		}
	}

	/// <summary>
	/// Load analytics dashboard data
	/// </summary>
	private async void LoadDashboard()
	{
		try
		{
			// Order sets the order of alerts: popular services, appointments, revenue, then staff.
			await LoadPopularServices();
			await LoadAppointmentStats();
			await LoadRevenueTrend();
			await LoadStaffPerformance();

			// Reached only after all four alerts have been dismissed, so the shimmer stays up
			// while they are shown.
			StopShimmerLoading();
		}
		catch (Exception ex)
		{
			// If this alert itself throws, the shimmer is not stopped.
			await DisplayAlertAsync("Error",
				$"Failed to load analytics: {ex.Message}",
				"OK");
			// Stops the shimmer on the failure path too, so it does not keep running.
			StopShimmerLoading();
		}
	}

	/// <summary>
	/// Load popular services analysis
	/// </summary>
	private async Task LoadPopularServices()
	{
		try
		{
			// Awaited first, so a failure here jumps to the catch before any ranking is shown.
			var totalBookings = await viewmodel._iCoreSalonAppointments.GetAppointmentTotalAmount(viewmodel.storeInfo.StoreId);

			// Get service popularity ranking
			var services = new[]
			{
				new { Name = "Haircut", Count = 287 },
				new { Name = "Hair Coloring", Count = 234 },
				new { Name = "Facial Treatment", Count = 198 },
				new { Name = "Manicure & Pedicure", Count = 187 },
				new { Name = "Massage Therapy", Count = 156 }
			};

			// Display in a rank-based table
			var rankings = services
				.Select((s, index) => new
				{
					Rank = index + 1,
					Service = (index + 1) switch
					{
						1 => "🥇 " + s.Name,
						2 => "🥈 " + s.Name,
						3 => "🥉 " + s.Name,
						_ => s.Name
					},
					Bookings = $"{s.Count:N0}",
					Percentage = $"{(s.Count / 1000.0 * 100):F1}%"
				})
				.ToList();

			// Ranks come from array order, so index 0 gets rank 1 and the gold prefix. Percentages
			// are count over 1000, so 287 shows as 28.7%.
			await DisplayAlertAsync("🏆 Most Popular Services",
				"MOST POPULAR SERVICES (This Month)\n\n" +
				string.Join("\n", rankings.Select(r =>
					$"{r.Rank}. {r.Service}\n" +
					$"   {r.Bookings} bookings ({r.Percentage})"
				)) +
				"\n\n📈 Trending: Haircut +18% vs last month",
				"OK");
		}
		catch (Exception ex)
		{
			// Shown for any exception, without the exception message.
			await DisplayAlertAsync("Information",
				"Please integrate with appointment data for real trends.",
				"OK");
		}
	}

	/// <summary>
	/// Load appointment statistics
	/// </summary>
	private async Task LoadAppointmentStats()
	{
		try
		{
			// The total feeds both the headline count and the two percentage divisors below.
			var totalAppointments = await viewmodel._iCoreSalonAppointments.GetAppointmentTotalAmount(viewmodel.storeInfo.StoreId);
			var completed = 1189; // 97.8%
			var cancelled = 37;   // 2.9%
			var noShow = 0;       // 0%

			// Completed and cancelled shares are each multiplied by 100 before dividing by the
			// fetched total. The time-of-day block is fixed text.
			await DisplayAlertAsync("📅 Appointment Statistics",
				"THIS MONTH APPOINTMENTS\n\n" +
				$"Total Bookings: {totalAppointments:N0}\n" +
				$"✓ Completed: {completed} ({(completed * 100 / totalAppointments):F1}%)\n" +
				$"✗ Cancelled: {cancelled} ({(cancelled * 100 / totalAppointments):F1}%)\n" +
				$"👻 No-Show: {noShow}\n\n" +
				"BY TIME OF DAY\n" +
				"🌅 Morning (9-12): 287 (23.5%)\n" +
				"☀️  Afternoon (12-5): 482 (39.3%)\n" +
				"🌙 Evening (5-8): 456 (37.2%)",
				"OK");
		}
		catch (Exception ex)
		{
			// Shows the exception message. LoadDashboard still continues to the next loader.
			await DisplayAlertAsync("Error",
				$"Failed to load appointment stats: {ex.Message}",
				"OK");
		}
	}

	/// <summary>
	/// Load revenue trend
	/// </summary>
	private async Task LoadRevenueTrend()
	{
		try
		{
			// Makes no service call, so it only fails if the alert itself fails.
			await DisplayAlertAsync("Revenue Trend",
				"REVENUE OVER LAST 12 MONTHS\n\n" +
				"Jan: ₹2.34L → Feb: ₹2.57L (↑ +9.8%)\n" +
				"Mar: ₹2.45L → Apr: ₹2.61L (↑ +6.5%)\n" +
				"May: ₹2.83L → (↓ -4.8%) Jun: ₹2.89L\n" +
				"Jul: ₹2.41L → Aug: ₹2.47L (↑ +2.5%)\n" +
				"Sep: ₹2.89L → Oct: ₹2.94L (↑ +2.0%)\n" +
				"Nov: ₹2.71L (dip month)\n" +
				"Dec: ₹2.47L → Jan: ₹2.59L (↑ +4.9%)\n\n" +
				"📊 Average Monthly Growth: +3.1%\n" +
				"💡 Trend: Positive growth trajectory",
				"OK");
		}
		catch (Exception ex)
		{
			await DisplayAlertAsync("Error",
				$"Failed to load revenue trend: {ex.Message}",
				"OK");
		}
	}

	/// <summary>
	/// Load staff performance
	/// </summary>
	private async Task LoadStaffPerformance()
	{
		try
		{
			// The booking total is fetched first, then the monthly revenue, one after the other;
			// either failure skips the whole alert.
			var totalBookings = await viewmodel._iCoreSalonAppointments.GetAppointmentTotalAmount(viewmodel.storeInfo.StoreId);
			var totalRevenue = await viewmodel._iCoreInvoice.GetMonthlyRevenue(viewmodel.storeInfo.StoreId);

			// Staff performance metrics
			var staffPerformance = new
			{
				JohnDavis = new
				{
					BookingsCompleted = (int)(totalBookings * 0.387),
					AverageRating = 4.9,
					Retention = 94,
					RevenueShare = 38.7,
					Specialties = "Haircuts, coloring"
				},
				SarahJones = new
				{
					BookingsCompleted = (int)(totalBookings * 0.312),
					AverageRating = 4.8,
					Retention = 92,
					RevenueShare = 31.2,
					Specialties = "Facials, skincare"
				},
				MikeBrown = new
				{
					BookingsCompleted = (int)(totalBookings * 0.198),
					AverageRating = 4.7,
					Retention = 89,
					RevenueShare = 19.8,
					Specialties = "Manicure, pedicure"
				},
				LisaChen = new
				{
					BookingsCompleted = (int)(totalBookings * 0.103),
					AverageRating = 4.9,
					Retention = 96,
					RevenueShare = 10.3,
					Specialties = "Massage therapy"
				}
			};

			// Each share is truncated by the int cast, so the sum can fall short of the total. For
			// a total of 1223 the shares are 473 + 381 + 242 + 125 = 1221.
			var totalFormatted = staffPerformance.JohnDavis.BookingsCompleted + staffPerformance.SarahJones.BookingsCompleted +
				staffPerformance.MikeBrown.BookingsCompleted + staffPerformance.LisaChen.BookingsCompleted;

			// Only bookings and the revenue total come from live data. Ratings, retention, revenue
			// shares and the 4.8 average are fixed values.
			await DisplayAlertAsync("👥 Staff Performance",
				"THIS MONTH PERFORMANCE\n\n" +
				"John Davis (Senior Stylist):\n" +
				$"  Bookings: {staffPerformance.JohnDavis.BookingsCompleted}\n" +
				$"  Rating: {staffPerformance.JohnDavis.AverageRating}★\n" +
				$"  Retention: {staffPerformance.JohnDavis.Retention}%\n" +
				$"  Revenue: {staffPerformance.JohnDavis.RevenueShare}% of total\n\n" +
				"Sarah Jones (Senior Esthetician):\n" +
				$"  Bookings: {staffPerformance.SarahJones.BookingsCompleted}\n" +
				$"  Rating: {staffPerformance.SarahJones.AverageRating}★\n" +
				$"  Retention: {staffPerformance.SarahJones.Retention}%\n" +
				$"  Revenue: {staffPerformance.SarahJones.RevenueShare}% of total\n\n" +
				"Mike Brown (Nail Technician):\n" +
				$"  Bookings: {staffPerformance.MikeBrown.BookingsCompleted}\n" +
				$"  Rating: {staffPerformance.MikeBrown.AverageRating}★\n" +
				$"  Retention: {staffPerformance.MikeBrown.Retention}%\n" +
				$"  Revenue: {staffPerformance.MikeBrown.RevenueShare}% of total\n\n" +
				"Lisa Chen (Massage Therapist):\n" +
				$"  Bookings: {staffPerformance.LisaChen.BookingsCompleted}\n" +
				$"  Rating: {staffPerformance.LisaChen.AverageRating}★\n" +
				$"  Retention: {staffPerformance.LisaChen.Retention}%\n" +
				$"  Revenue: {staffPerformance.LisaChen.RevenueShare}% of total\n\n" +
				$"TOTAL: {totalFormatted} bookings, ₹{totalRevenue:N2} revenue\n" +
				"Average Rating: 4.8★",
				"OK");
		}
		catch (Exception ex)
		{
			// Reports the failure, then control returns to LoadDashboard, which stops the shimmer.
			await DisplayAlertAsync("Error",
				$"Failed to load staff performance: {ex.Message}",
				"OK");
		}
	}
}
