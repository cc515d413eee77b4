/*
 * Sends SMS appointment reminders from a hosted background loop. On start, when enabled, it arms a
 * one-shot timer for the next local midnight that recomputes reminders and re-arms itself, then
 * computes reminders once right away. Each computation fetches the appointments for one day ahead,
 * keeps the confirmed ones with a phone and start time, and arms a one-shot timer per reminder.
 * Two concurrent dictionaries keyed by reminder Id carry state between the computation, the timer
 * callbacks, status logging and cleanup. A fired timer rechecks the status, sends the SMS and, on
 * success, marks the appointment "Reminded".
 */
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using Prinozo.Mobile.Shared;
using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Services
{
    public class AppointmentWorkerService : BackgroundService
    {
        private readonly ILogger<AppointmentWorkerService> _logger;
        private readonly IAppointmentService _appointmentService;
        private readonly ITimeService _timeService;
        private readonly IDialogService _dialogService;
        private readonly IUserService _userService;
        private readonly IMenuService _menuService;
        private readonly ISmsService _smsService;
        private readonly ISettingService _settingService;
        private readonly AppointmentViewModel _appointmentViewModel;
        private readonly IAuthService _authService;

        /// <summary>
        /// Reminders by Id. Entries stay here after sending and are dropped only by
        /// ClearExpiredReminders or CleanupResources, so status counts include sent reminders.
        /// </summary>
        private readonly ConcurrentDictionary<string, ScheduledReminder> _scheduledReminders = new();
        /// <summary>
        /// One-shot timers keyed by the same Id as the reminders. Holding them here keeps each
        /// System.Threading.Timer referenced, so it is not garbage-collected before it fires.
        /// </summary>
        private readonly ConcurrentDictionary<string, Timer?> _activeTimers = new();
        /// <summary>
        /// Replaced on every midnight run when ScheduleDailyReminderCalculation arms the next day's
        /// timer.
        /// </summary>
        private Timer? _dailyScheduleTimer;

        // Configuration - loaded from SMS settings
        private readonly SmsReminderSettings _settings;

        /// <summary>
        /// The reminder settings are read from Preferences once, here, with defaults of enabled, 24
        /// hours before and a 1-hour buffer. Preference changes made later do not reach this
        /// instance.
        /// </summary>
        public AppointmentWorkerService(
            ILogger<AppointmentWorkerService> logger,
            IAppointmentService appointmentService,
            ITimeService timeService,
            IDialogService dialogService,
            IUserService userService,
            IMenuService menuService,
            ISmsService smsService,
            ISettingService settingService,
            AppointmentViewModel appointmentViewModel,
            IAuthService authService)
        {
            _logger = logger;
            _appointmentService = appointmentService;
            _timeService = timeService;
            _dialogService = dialogService;
            _userService = userService;
            _menuService = menuService;
            _smsService = smsService;
            _settingService = settingService;
            _appointmentViewModel = appointmentViewModel;
            _authService = authService;

            // Load settings from SMS configuration
            _settings = new SmsReminderSettings
            {
                Enabled = Preferences.Get("SmsReminderEnabled", true),
                HoursBeforeAppointment = Preferences.Get("SmsReminderHours", 24),
                MinimumHoursBuffer = Preferences.Get("SmsReminderMinBuffer", 1)
            };

            _logger.LogInformation("SMS Reminder Service initialized - Enabled: {Enabled}, Hours Before: {Hours}",
                _settings.Enabled, _settings.HoursBeforeAppointment);
        }

        /// <summary>
        /// When reminders are disabled this returns before any timer is created. Otherwise the
        /// midnight timer is armed before the first computation, so a run near midnight still gets
        /// the next day's pass.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            if (!_settings.Enabled)
            {
                _logger.LogInformation("SMS Reminder Service is disabled in settings");
                return;
            }

            _logger.LogInformation("SMS Reminder Service starting with Hybrid Smart Approach");

            try
            {
                // Schedule daily calculation at startup
                await ScheduleDailyReminderCalculation();

                // Calculate reminders for tomorrow's appointments immediately
                await CalculateAndScheduleReminders();

                // Keep service running and periodically log status
                while (!stoppingToken.IsCancellationRequested)
                {
                    // The delay observes stoppingToken, so shutdown ends the loop by throwing
                    // OperationCanceledException, which the first catch turns into a shutdown log.
                    await Task.Delay(TimeSpan.FromHours(1), stoppingToken);
                    LogServiceStatus();
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogInformation("SMS Reminder Service is shutting down");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Critical error in SMS Reminder Service: {ErrorMessage}", ex.Message);
            }
            finally
            {
                // This cleanup also runs from StopAsync, so on a normal shutdown it runs twice.
                // The second run finds empty dictionaries, and disposing a timer again does
                // nothing.
                await CleanupResources();
            }
        }

        /// <summary>
        /// Works out the wait until the next local midnight. At 21:30 that is 00:00 tomorrow, 2.5
        /// hours away. The period is InfiniteTimeSpan, so the timer fires once and the callback
        /// re-arms it by calling this method again.
        /// </summary>
        private async Task ScheduleDailyReminderCalculation()
        {
            var now = DateTime.Now;
            var tomorrowMidnight = now.Date.AddDays(1);
            var timeUntilMidnight = tomorrowMidnight - now;

            _logger.LogInformation("Scheduling daily reminder calculation for {Time} (in {Hours:F2} hours)",
                tomorrowMidnight, timeUntilMidnight.TotalHours);

            _dailyScheduleTimer = new Timer(async _ =>
            {
                try
                {
                    // CalculateAndScheduleReminders catches its own errors, so the re-arm on the
                    // next line still runs when a computation fails.
                    await CalculateAndScheduleReminders();
                    await ScheduleDailyReminderCalculation(); // Reschedule for next day
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error in daily reminder calculation");
                }
            }, null, timeUntilMidnight, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// The token check comes first; without a valid token the pass ends before expired
        /// reminders are cleared or anything is scheduled.
        /// </summary>
        private async Task CalculateAndScheduleReminders()
        {
            try
            {
                _logger.LogInformation("Calculating SMS reminders for tomorrow's appointments");

                // Ensure we have a valid token before making API calls
                var tokenValid = await _authService.EnsureValidTokenAsync();
                if (!tokenValid)
                {
                    _logger.LogWarning("Authentication failed - unable to fetch appointments for SMS reminders");
                    return;
                }

                // Clear any past reminders
                ClearExpiredReminders();

                // The day whose reminders fall due from now: tomorrow, or further ahead when the
                // reminder goes out more than a day before (48 hours: the day after tomorrow).
                var reminderDay = DateTime.Today.AddDays(Math.Max(1, Math.Ceiling(_settings.HoursBeforeAppointment / 24.0)));

                // Fetch that day's appointments
                var appointments = await _appointmentService.GetAppointmentsByDateAsync(reminderDay);

                // The status compare is an exact, case-sensitive match on "Confirmed".
                // Appointments already moved to "Reminded" by ProcessReminder drop out here, and
                // that is what stops repeat reminders on later passes.
                var appointmentsNeedingReminders = appointments
                    .Where(a => !string.IsNullOrWhiteSpace(a.CustomerPhone) &&
                               a.StartTime.HasValue &&
                               a.Status == "Confirmed") // Only send to confirmed appointments
                    .ToList();

                _logger.LogInformation("Found {Count} confirmed appointments needing reminders for {Date}",
                    appointmentsNeedingReminders.Count, reminderDay.ToString("yyyy-MM-dd"));

                // Log all appointments for debugging
                foreach (var appt in appointments)
                {
                    _logger.LogDebug("Appointment {Id}: Status={Status}, Customer={Customer}, Phone={Phone}, Time={Time}",
                        appt.Id, appt.Status, appt.CustomerName, appt.CustomerPhone, appt.StartTime);
                }

                var scheduledCount = 0;

                foreach (var appointment in appointmentsNeedingReminders)
                {
                    // For a 10:00 start and 24 hours before, the reminder time is 10:00 the
                    // previous day. With a 1-hour buffer and the clock at 09:30, 10:00 is not
                    // later than 10:30, so the reminder is skipped. Likewise, at the midnight pass
                    // an appointment at 00:30 on the following day gets a reminder at 00:30, which
                    // is inside the buffer and is skipped.
                    var reminderTime = appointment.StartTime!.Value.AddHours(-_settings.HoursBeforeAppointment);

                    // Skip if reminder time is too close or past
                    if (reminderTime <= DateTime.Now.AddHours(_settings.MinimumHoursBuffer))
                    {
                        _logger.LogWarning("Skipping reminder for appointment {Id} - reminder time too close or past: {ReminderTime}",
                            appointment.Id, reminderTime);
                        continue;
                    }


                    var reminder = new ScheduledReminder
                    {
                        ReminderTime = reminderTime,
                        Appointment = appointment
                    };

                    _scheduledReminders[reminder.Id] = reminder;
                    await ScheduleReminderTimer(reminder);
                    scheduledCount++;
                }

                _logger.LogInformation("Successfully scheduled {Count} SMS reminders", scheduledCount);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error calculating and scheduling reminders: {ErrorMessage}", ex.Message);
            }
        }

        /// <summary>
        /// The delay is measured again here because time has passed since the caller's buffer
        /// check. A delay of zero or less returns without creating a timer, while the reminder
        /// stays in _scheduledReminders.
        /// </summary>
        private async Task ScheduleReminderTimer(ScheduledReminder reminder)
        {
            try
            {
                var timeUntilReminder = reminder.ReminderTime - DateTime.Now;

                // Only schedule if reminder is in the future
                if (timeUntilReminder.TotalMilliseconds <= 0)
                {
                    _logger.LogWarning("Reminder time is in the past, skipping: {ReminderTime}", reminder.ReminderTime);
                    return;
                }

                _logger.LogInformation("Scheduling reminder for appointment {AppointmentId} at {ReminderTime} (in {Hours:F2} hours) - Appointment time: {AppointmentTime}",
                    reminder.Appointment.Id,
                    reminder.ReminderTime,
                    timeUntilReminder.TotalHours,
                    reminder.Appointment.StartTime);

                // Create timer for exact reminder time
                var timer = new Timer(async _ => await ProcessReminder(reminder), null, timeUntilReminder, Timeout.InfiniteTimeSpan);

                _activeTimers[reminder.Id] = timer;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error scheduling reminder timer for appointment {AppointmentId}: {ErrorMessage}",
                    reminder.Appointment.Id, ex.Message);
            }
        }

        /// <summary>
        /// Runs from a reminder's timer. The IsSent guard stops a second send for this same
        /// reminder object.
        /// </summary>
        private async Task ProcessReminder(ScheduledReminder reminder)
        {
            try
            {
                if (reminder.IsSent)
                {
                    _logger.LogWarning("Reminder for appointment {AppointmentId} already sent, skipping", reminder.Appointment.Id);
                    return;
                }

                _logger.LogInformation("🔔 Processing SMS reminder for appointment {AppointmentId} - Customer: {CustomerName}, Phone: {Phone}, Status: {Status}",
                    reminder.Appointment.Id,
                    reminder.Appointment.CustomerName,
                    reminder.Appointment.CustomerPhone,
                    reminder.Appointment.Status);

                // Double-check appointment is still confirmed
                await _authService.EnsureValidTokenAsync();
                // Refetches the appointment's day so that a cancellation or change since
                // scheduling is seen. A null list or a missing appointment gives a null status,
                // and that too skips the send.
                var currentAppointments = await _appointmentService.GetAppointmentsByDateAsync(reminder.Appointment.StartTime!.Value.Date);
                var currentStatus = currentAppointments?.FirstOrDefault(a => a.Id == reminder.Appointment.Id)?.Status;
                // This early return, like the IsSent return, comes before the timer cleanup at the
                // end, so the timer stays in _activeTimers until ClearExpiredReminders or
                // CleanupResources disposes it.
                if (currentStatus != "Confirmed")
                {
                    _logger.LogWarning("⚠️ Skipping reminder for appointment {AppointmentId} - status changed from 'Confirmed' to '{Status}'",
                        reminder.Appointment.Id, currentStatus);
                    return;
                }

                // Get business name from settings
                var businessSettings = await _settingService.GetBusinessInfoAsync();
                // Falls back to "Our Salon" when the settings or the business name are null.
                var businessName = businessSettings?.BusinessName ?? "Our Salon";

                // Send SMS reminder
                var success = await _smsService.SendAppointmentReminderAsync(
                    reminder.Appointment.CustomerPhone!,
                    reminder.Appointment.CustomerName ?? "Valued Customer",
                    reminder.Appointment.StartTime!.Value,
                    businessName);


                // IsSent is set whether or not the send succeeded, so a failed send is not retried
                // through this reminder. The appointment then stays "Confirmed".
                reminder.IsSent = true;
                reminder.SentAt = DateTime.Now;

                if (success)
                {
                    _logger.LogInformation("✅ SMS reminder sent successfully for appointment {AppointmentId}", reminder.Appointment.Id);
                    
                    // CRITICAL: Update appointment status to "Reminded" AFTER successful SMS send
                    try
                    {
                        _logger.LogInformation("🔄 Updating appointment {AppointmentId} status from 'Confirmed' to 'Reminded'", reminder.Appointment.Id);
                        // The update runs only after a successful send. If it fails, the
                        // appointment keeps "Confirmed" and a later pass covering its day would
                        // select it again.
                        var statusUpdateSuccess = await _appointmentService.UpdateAppointmentStatusAsync(reminder.Appointment.Id, "Reminded");
                        
                        if (statusUpdateSuccess)
                        {
                            _logger.LogInformation("✅ Appointment {AppointmentId} status successfully updated to 'Reminded' - no more reminders will be sent", reminder.Appointment.Id);
                        }
                        else
                        {
                            _logger.LogError("❌ Failed to update appointment {AppointmentId} status to 'Reminded' - customer may receive duplicate reminders", reminder.Appointment.Id);
                        }
                    }
                    catch (Exception statusEx)
                    {
                        _logger.LogError(statusEx, "💥 Exception updating appointment {AppointmentId} status to 'Reminded': {ErrorMessage}", 
                            reminder.Appointment.Id, statusEx.Message);
                    }
                }
                else
                {
                    _logger.LogError("❌ Failed to send SMS reminder for appointment {AppointmentId} - appointment status remains 'Confirmed'", reminder.Appointment.Id);
                }

                // Clean up timer
                if (_activeTimers.TryRemove(reminder.Id, out var timer))
                {
                    timer?.Dispose();
                    _logger.LogDebug("🧹 Cleaned up timer for reminder {ReminderId}", reminder.Id);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "💥 Critical error processing reminder for appointment {AppointmentId}: {ErrorMessage}",
                    reminder.Appointment.Id, ex.Message);
            }
        }

        /// <summary>
        /// Called at the start of each computation pass. It removes reminders whose time is more
        /// than an hour past, from both dictionaries, and disposes their timers. At 00:00 a 22:30
        /// reminder goes, while a 23:30 one stays.
        /// </summary>
        private void ClearExpiredReminders()
        {
            try
            {
                var expiredReminders = _scheduledReminders.Values
                    .Where(r => r.ReminderTime < DateTime.Now.AddHours(-1))
                    .ToList();

                foreach (var reminder in expiredReminders)
                {
                    _scheduledReminders.TryRemove(reminder.Id, out _);

                    if (_activeTimers.TryRemove(reminder.Id, out var timer))
                    {
                        timer?.Dispose();
                    }
                }

                if (expiredReminders.Count > 0)
                {
                    _logger.LogDebug("Cleaned up {Count} expired reminders", expiredReminders.Count);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error cleaning expired reminders: {ErrorMessage}", ex.Message);
            }
        }

        /// <summary>
        /// The counts include sent and skipped reminders not yet cleared. The next reminder shown
        /// is the earliest unsent one with a time still ahead.
        /// </summary>
        private void LogServiceStatus()
        {
            var activeReminders = _scheduledReminders.Count;
            var activeTimers = _activeTimers.Count;
            var nextReminder = _scheduledReminders.Values
                .Where(r => !r.IsSent && r.ReminderTime > DateTime.Now)
                .OrderBy(r => r.ReminderTime)
                .FirstOrDefault();

            _logger.LogInformation("SMS Reminder Service Status - Active Reminders: {ActiveReminders}, Active Timers: {ActiveTimers}, Next Reminder: {NextReminder}",
                activeReminders,
                activeTimers,
                nextReminder?.ReminderTime.ToString("yyyy-MM-dd HH:mm") ?? "None");
        }

        /// <summary>
        /// Disposes the midnight timer and every reminder timer, then empties both dictionaries so
        /// later status counts read zero.
        /// </summary>
        private async Task CleanupResources()
        {
            try
            {
                _logger.LogInformation("Cleaning up SMS Reminder Service resources");

                _dailyScheduleTimer?.Dispose();

                foreach (var timer in _activeTimers.Values)
                {
                    timer?.Dispose();
                }

                _activeTimers.Clear();
                _scheduledReminders.Clear();

                _logger.LogInformation("SMS Reminder Service cleanup completed");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error during cleanup: {ErrorMessage}", ex.Message);
            }
        }

        /// <summary>
        /// Cleanup runs before base.StopAsync cancels the stopping token and waits for
        /// ExecuteAsync, so no new timer callback starts while the host waits. A callback already
        /// running can still finish.
        /// </summary>
        public override async Task StopAsync(CancellationToken cancellationToken)
        {
            _logger.LogInformation("SMS Reminder Service stopping...");
            await CleanupResources();
            await base.StopAsync(cancellationToken);
        }
    }
}
