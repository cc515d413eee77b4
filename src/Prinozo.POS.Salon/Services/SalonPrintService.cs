/*
 * Builds salon printouts (card and non-card payment slips, voids, full order receipts, check-in
 * slips, staff payout and shift reports, and batch settlement text) as lists of PrintLine entries,
 * and sends each list to IPrintService at a given printer IP and port. The constructor starts one
 * background load of business info, receipt settings and printer initialization. Every printout
 * except the batch report gets its header from BusinessHeader, which awaits that shared task,
 * restarting it after a failed load, before any method reads _businessInfo or _receiptSetting.
 * Each print method appends text entries and CarriageReturn markers in order, wraps them in
 * PrintData, and reports success as PrintAsync returning a positive value. Printer timeouts and
 * other exceptions inside a method's try block are written to the console and returned as false
 * instead of being thrown.
 */
using Prinozo.DataModels.Dto;
using Prinozo.Integration.Printer;
using Prinozo.Integration.SPin.Models;
using Prinozo.POS.Salon.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Prinozo.DataModels.Dto.AppointmentDto;

namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// One instance keeps the loaded settings and the load task for all of its print calls. The
    /// settings are therefore read once per instance, unless BusinessHeader finds that the load
    /// failed and starts it again.
    /// </summary>
    public class SalonPrintService : ISalonPrintService
    {
        /// <summary>
        /// Sends the finished PrintData of each print method to the printer, and each caller treats
        /// a result above zero as success. It also opens the cash drawer, and GetSettingAsync
        /// initializes it from the printer settings.
        /// </summary>
        private readonly IPrintService _printService;
        /// <summary>
        /// Supplies business info, receipt settings and printer settings, and is read only by
        /// GetSettingAsync.
        /// </summary>
        private readonly ISettingService _settingService;
        /// <summary>
        /// Used only by PrintSignInReceiptAsync, to look up the services booked on an appointment.
        /// </summary>
        private readonly IAppointmentService _appointmentService;
        /// <summary>
        /// Header data that stays null until a load has fetched it. BusinessHeader treats a null
        /// value after the task has completed as a failed load.
        /// </summary>
        private BusinessInfo _businessInfo;
        /// <summary>
        /// Holds ReviewUrl for the review QR code. Three print methods read it, each only after
        /// BusinessHeader has awaited the load.
        /// </summary>
        private ReceiptSetting _receiptSetting;
        /// <summary>
        /// The pending or finished settings load. BusinessHeader may replace it with a new load,
        /// and PrintBatchSettlementReportAsync chains its print onto whichever task is stored at
        /// the time of the call.
        /// </summary>
        private Task _settingTask;
        /// <summary>
        /// Saves the dependencies and starts the settings load. Nothing here waits on the setting
        /// service or the printer.
        /// </summary>
        public SalonPrintService(IPrintService printService, ISettingService settingService, IAppointmentService appointmentService)
        {
            _printService = printService;
            _settingService = settingService;
            // The task is not awaited, so the constructor returns before the business info, the
            // receipt settings or printer initialization have finished loading. Print calls await
            // this stored task before they read the settings. The load runs on the thread pool, so
            // its continuations never wait for the constructing (UI) thread.
            _settingTask = Task.Run(GetSettingAsync);
            // GetSettingAsync does not read _appointmentService, so assigning it after the load
            // has started does not affect the load.
            _appointmentService = appointmentService;
        }
        /// <summary>
        /// Loads the two settings objects one after the other. Then, only when the print service is
        /// not yet initialized, it reads the printer settings and initializes the service. An
        /// exception from any await faults the task and leaves the later fields as they were; if
        /// the business info call throws, for example, _receiptSetting is never assigned by this
        /// run.
        /// </summary>
        async Task GetSettingAsync()
        {
            // Assigned first, so a faulted load can still leave _businessInfo set; BusinessHeader
            // catches that case through IsFaulted rather than through the null check.
            _businessInfo = await _settingService.GetBusinessInfoAsync();
            // Reached only after the business info call succeeds; this object supplies ReviewUrl
            // for the QR blocks.
            _receiptSetting = await _settingService.GetReceiptSettingsAsync();
            // Skipped when the print service already reports itself initialized, so a reload
            // started by BusinessHeader does not initialize the printer a second time.
            if (!_printService.IsInitialzed)
            {
                // Printer settings are fetched only on this path, so an already initialized print
                // service keeps its existing type and language.
                PrinterSetting printerSetting = await _settingService.GetPrinterSettingsAsync();
                // Compares the stored text with the name of PrinterType.Star using ordinal,
                // case-sensitive string equality. Any other value, including null, takes the Other
                // branch.
                if (printerSetting.PrinterType == PrinterType.Star.ToString())
                {
                    _printService.Initialize(printerSetting.Language, PrinterType.Star);
                }
                else
                {
                    // Every non-Star printer is initialized the same way; only the language from
                    // the settings is passed along with the type.
                    _printService.Initialize(printerSetting.Language, PrinterType.Other);
                }

            }
        }
        /// <summary>
        /// Returns the centered business name, address, city line and phone, followed by one blank
        /// line. It first waits for the settings load, starting it again if it failed or left the
        /// business info null. If that is still null after that, only the blank line is returned.
        /// </summary>
        async Task<List<PrintLine>> BusinessHeader()
        {
            // The shared load task is awaited here, so the methods below read
            // _receiptSetting.ReviewUrl only after GetSettingAsync has loaded both settings.
            if (_settingTask.IsFaulted || (_settingTask.IsCompleted && _businessInfo == null))
            {
                // When the task completed without error but left _businessInfo null, Exception is
                // null, so the message after the colon is empty.
                Console.WriteLine($"Error loading settings: {_settingTask.Exception?.GetBaseException().Message}");
                // The new load is started directly rather than through Task.Run, so its code up to
                // the first incomplete await runs on the calling thread. The field is replaced, so
                // later calls await this attempt instead of the failed one.
                _settingTask = GetSettingAsync();
            }
            // If the load being awaited throws, the exception leaves BusinessHeader here. Callers
            // that invoke it before their own try block pass that exception on to their caller
            // instead of returning false.
            await _settingTask;

            // A new list on every call, so each caller can AddRange it into its own list.
            var lines = new List<PrintLine>();

            // Reaching this point with null means the awaited load finished without an exception,
            // but the service returned no business info.
            if (_businessInfo != null)
            {
                lines.Add(new PrintLine { text = _businessInfo.BusinessName, size = "tiny", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = _businessInfo.Address, size = "tiny", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                // City, state and zip code are joined with single spaces; for example, "Austin",
                // "TX" and "78701" print as "Austin TX 78701".
                lines.Add(new PrintLine { text = $"{_businessInfo.City} {_businessInfo.State} {_businessInfo.ZipCode}", size = "tiny", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = _businessInfo.Phone, size = "tiny", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
            }

            lines.Add(PrintLine.CarriageReturn());
            return lines;
        }

        /// <summary>
        /// Prints the customer slip for a card payment from the sale request and the terminal
        /// response. The slip holds the header, the order items, the card details and amounts, tip
        /// and total blanks when no tip was captured, a signature line and an optional review QR
        /// code.
        /// </summary>
        public async Task<bool> PrintCreditCardPaymentAsync(PaymentRequestDto paymentRequest, response paymentResponse, string printerIp, int port = 9001, bool printReviewsQrCode = false, int timeoutMs = 5000)
        {
            var lines = new List<PrintLine>();

            // Awaited before the try block, so an exception from the settings load reaches the
            // caller instead of becoming false. This await also means _receiptSetting has been
            // loaded before the QR check near the end.
            lines.AddRange(await BusinessHeader());
            // The order number comes from the payment request, not from the terminal response.
            lines.Add(new PrintLine { text = "Order #: " + paymentRequest.OrderNumber, size = "small", align = "left" });
            lines.Add(PrintLine.CarriageReturn());
            // Uses the current local time in the culture's general short format, not a time taken
            // from the payment response.
            lines.Add(new PrintLine { text = $"Date: {DateTime.Now:g}", size = "tiny", align = "left" });
            lines.Add(PrintLine.CarriageReturn());

            // Example: a TotalAmount of 50.00 and an AuthAmt of 30.00 differ by 20.00, so "Partial
            // Payment" is printed. A difference of 0.01 or less, or a negative one when more was
            // authorized, prints nothing.
            if (paymentRequest.TotalAmount - paymentResponse.AuthAmt > new decimal(0.01))  // Display "Partial Payment" if the payment is not the full amount
            {
                lines.Add(new PrintLine { text = "Partial Payment", size = "medium", align = "left" });
            }
            lines.Add(PrintLine.CarriageReturn());
            // Name and Price are added before a single carriage return, as the heading for the
            // per-item name and price entries that follow. The align values are passed to the
            // print service as plain strings.
            lines.Add(new PrintLine { text = "Name", size = "tiny", align = "left" });
            lines.Add(new PrintLine { text = "Price", size = "tiny", align = "2/3" });
            lines.Add(PrintLine.CarriageReturn());
            //  line item of the sale order
            foreach (var item in paymentRequest.SaleOrderItems)
            {
                // A null product name prints as empty text instead of throwing.
                lines.Add(new PrintLine { text = item.ProductName ?? "", size = "tiny", align = "left" });
                lines.Add(new PrintLine { text = $"{item.Price:c}", size = "tiny", align = "2/3" });
                lines.Add(PrintLine.CarriageReturn());

                // The tip text is added only for a positive tip. An item by tech X with a 5.00 tip
                // prints "(X + tip: $5.00)" in en-US, and without a tip it prints "(X )".
                string tip = item.Tip > 0 ? $"+ tip: {item.Tip:c}" : string.Empty;
                lines.Add(new PrintLine { text = $"({item.TechUserName} {tip})", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
            }

            lines.Add(PrintLine.CarriageReturn());
            // This total is the sum of the items' Subtotal values, not TotalAmount or the
            // authorized amount. Items of 30.00 and 20.00 print "Total: $50.00" even on a 30.00
            // partial payment.
            lines.Add(new PrintLine { text = $"Total: {paymentRequest.SaleOrderItems.Sum(x => x.Subtotal):c}", size = "small", align = "right" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"----------------", size = "tiny", align = "center" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            // Card type and last four digits come from the terminal response; string concatenation
            // prints a null part as empty text.
            lines.Add(new PrintLine { text = $"Card: " + paymentResponse.CardType + " **** " + paymentResponse.AcntLast4, size = "tiny", align = "left" });
            lines.Add(new PrintLine { text = $"Auth: {paymentResponse.AuthCode}", size = "tiny", align = "half" });
            lines.Add(PrintLine.CarriageReturn());

            lines.Add(new PrintLine { text = $"Trans#: " + paymentResponse.TransNum, size = "tiny", align = "left" });
            lines.Add(new PrintLine { text = $"Entry: " + paymentResponse.EntryType, size = "tiny", align = "half" });
            lines.Add(PrintLine.CarriageReturn());

            lines.Add(new PrintLine { text = "AID: " + paymentResponse.AID, size = "tiny", align = "left" });
            lines.Add(PrintLine.CarriageReturn());

            // Amount, Tip, the optional Fee and the final Total all come from the terminal
            // response, so they can differ from the item total printed above.
            lines.Add(new PrintLine { text = $"Amount: {paymentResponse.Amount:c}", size = "tiny", align = "left" });
            lines.Add(new PrintLine { text = $"Tip: {paymentResponse.Tip:c}", size = "tiny", align = "half" });
            lines.Add(PrintLine.CarriageReturn());
            // The fee row appears only for a positive fee; a zero or negative fee is left off.
            if (paymentResponse.Fee > 0)
            {
                lines.Add(new PrintLine { text = $"Fee: {paymentResponse.Fee:c}", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
            }
            // The final Total is the terminal's TotalAmt, which can differ from the item-based
            // Total printed earlier.
            lines.Add(new PrintLine { text = $"Total: {paymentResponse.TotalAmt:c}", size = "medium", align = "left" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            // Blank Tip and Total lines are printed only when the response carries last-four
            // digits and the terminal captured no tip. A response with a tip, or without last-four
            // digits, skips them.
            if (!string.IsNullOrWhiteSpace(paymentResponse.AcntLast4) && paymentResponse.Tip == 0)
            {
                lines.Add(new PrintLine { text = "Tip:______________________", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = "Total:____________________", size = "tiny", align = "left" });
            }
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = "Signature:_______________________", size = "tiny", align = "center" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = "Thank you for your business!", size = "tiny", align = "center" });
            lines.Add(PrintLine.CarriageReturn());
            // The Printed stamp uses a fixed month/day/year 12-hour pattern, while the Date line
            // above uses the culture's general format.
            lines.Add(new PrintLine { text = $"Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}", align = "center", size = "tiny" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            // The QR block needs both the caller's flag and a ReviewUrl that is not the empty
            // string.
            if(printReviewsQrCode&&_receiptSetting.ReviewUrl!=string.Empty)
            {
                lines.Add(new PrintLine { text = $"Please scan to rate your experience", size = "tiny", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                // The review URL itself is the entry's text, passed with type "qr"; the order
                // receipt and check-in slip add the same block.
                lines.Add(new PrintLine { text = _receiptSetting.ReviewUrl, size = "tiny", type = "qr", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());
            }
            var data = new PrintData();
            data.lines = lines;

            try
            {
                // Any positive value from PrintAsync counts as success; zero or a negative value
                // returns false without logging anything.
                return await _printService.PrintAsync(data, printerIp, port, timeoutMs) > 0;
            }
            catch (TimeoutException ex)
            {
                // Timeouts are caught first so they get their own message; every other exception
                // falls to the general handler below.
                Console.WriteLine($"Printer connection timeout: {ex.Message}");
                return false;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not its stack trace.
                Console.WriteLine($"Error printing credit card payment receipt: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Prints a void slip from the stored payment's order number and the terminal's void
        /// response. It uses the card, amount and signature layout of the payment slip, but has no
        /// item list, fee, tip blanks or review QR code.
        /// </summary>
        public async Task<bool> PrintCreditCardVoidAsync(PaymentDto payment, response paymentResponse, string printerIp, int port = 9001, int timeoutMs = 5000)
        {
            var printLines = new List<PrintLine>();

            // As in the payment slip, the header is awaited before the try block, so a
            // settings-load exception reaches the caller.
            printLines.AddRange(await BusinessHeader());
            printLines.Add(new PrintLine { text = "Order #: " + payment.OrderNumber, size = "small", align = "left" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = $"Date: {DateTime.Now:g}", size = "tiny", align = "left" });
            printLines.Add(PrintLine.CarriageReturn());
            // This large centered heading is what sets the slip apart from the card section of a
            // sale slip.
            printLines.Add(new PrintLine { text = "VOID PAYMENT", size = "large", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(PrintLine.CarriageReturn());

            printLines.Add(new PrintLine { text = $"Card: " + paymentResponse.CardType + " **** " + paymentResponse.AcntLast4, size = "tiny", align = "left" });
            printLines.Add(new PrintLine { text = $"Auth: {paymentResponse.AuthCode}", size = "tiny", align = "half" });
            printLines.Add(PrintLine.CarriageReturn());

            printLines.Add(new PrintLine { text = $"Trans#: " + paymentResponse.TransNum, size = "tiny", align = "left" });
            printLines.Add(new PrintLine { text = $"Entry: " + paymentResponse.EntryType, size = "tiny", align = "half" });
            printLines.Add(PrintLine.CarriageReturn());

            printLines.Add(new PrintLine { text = "AID: " + paymentResponse.AID, size = "tiny", align = "left" });
            printLines.Add(PrintLine.CarriageReturn());

            // Amount, tip and total come from the void response, not from the stored payment.
            printLines.Add(new PrintLine { text = $"Amount: {paymentResponse.Amount:c}", size = "tiny", align = "left" });
            printLines.Add(new PrintLine { text = $"Tip: {paymentResponse.Tip:c}", size = "tiny", align = "half" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = $"Total: {paymentResponse.TotalAmt:c}", size = "medium", align = "left" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = "Signature:_______________________", size = "tiny", align = "center" });
            printLines.Add(new PrintLine { text = "Thank you for your business!", size = "tiny", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = $"Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}", align = "center", size = "tiny" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(PrintLine.CarriageReturn());
            var data = new PrintData();
            data.lines = printLines;

            try
            {
                // Same success rule as the other print methods: a positive result from PrintAsync.
                return await _printService.PrintAsync(data, printerIp, port, timeoutMs) > 0;
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine($"Printer connection timeout: {ex.Message}");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error printing credit card payment receipt: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Sends the drawer-open command through the printer at the given address and port. It does
        /// not wait for the settings load. It returns true only for a positive result, and logs
        /// timeouts and other errors and returns false for them.
        /// </summary>
        public async Task<bool> OpenCashDrawerAsync(string printerIp, int port = 9001, int timeoutMs = 5000)
        {
            try
            {
                // As with printing, a zero or negative result is a failure but is not logged.
                return await _printService.OpenCashDrawerAsync(printerIp, port, timeoutMs) > 0;
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine($"Printer connection timeout: {ex.Message}");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error opening cash drawer: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Prints a slip for one payment that is neither cash nor discount. It lists the order
        /// items, the remaining balance when this payment does not cover it, and the payment's
        /// amount, tip and total.
        /// </summary>
        public async Task<bool> PrintNonCreditCardPaymentAsync(SaleOrderDto order, PaymentDto payment, string printerIp, int port = 9001, int timeoutMs = 5000)
        {
            // Uses an exact, case-sensitive match: "Cash" and "Discount" payments report success
            // without printing anything, while "cash" in lower case would still print.
            if (payment.PaymentMethod == "Cash" || payment.PaymentMethod == "Discount")
                return true;

            var lines = new List<PrintLine>();

            lines.AddRange(await BusinessHeader());
            // This method adds a second blank line after the header, which the card slip does not.
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = "Order #: " + order.OrderNumber, size = "small", align = "left" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"Date: {DateTime.Now:g}", size = "tiny", align = "left" });
            lines.Add(PrintLine.CarriageReturn());

            // Example: a BalanceDue of 80.00 and an AuthorizedAmount of 50.00 leave 30.00, which
            // is above 0.01, so this heading and the Balance Due line below are both printed. A
            // payment of 79.99 or more prints neither.
            if (order.BalanceDue - payment.AuthorizedAmount > new decimal(0.01))  // Display "Partial Payment" if the payment is not the full amount
            {
                lines.Add(new PrintLine { text = "Partial Payment", size = "medium", align = "left" });
            }
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = "Name", size = "tiny", align = "left" });
            lines.Add(new PrintLine { text = "Price", size = "tiny", align = "2/3" });
            lines.Add(PrintLine.CarriageReturn());

            foreach (var item in order.SaleOrderItems)
            {
                lines.Add(new PrintLine { text = item.ProductName ?? "", size = "tiny", align = "left" });
                lines.Add(new PrintLine { text = $"{item.Price:c}", size = "tiny", align = "2/3" });
                lines.Add(PrintLine.CarriageReturn());

                // Unlike the card slip, the tip goes after the parentheses: "(X) Tip: $5.00", or
                // "(X) " with no tip.
                string tip = item.Tip > 0 ? $"Tip: {item.Tip:c}" : string.Empty;
                lines.Add(new PrintLine { text = $"({item.TechUserName}) {tip}", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
            }

            lines.Add(PrintLine.CarriageReturn());
            // Uses order.Subtotal as stored on the order, not a sum over the items.
            lines.Add(new PrintLine { text = $"Total: {order.Subtotal:c}", size = "small", align = "right" });
            lines.Add(PrintLine.CarriageReturn());
            if (order.BalanceDue - payment.AuthorizedAmount > new decimal(0.01))  // Display the remaining balance if the payment is not the full amount
            {
                // With the numbers above, this prints "Balance Due: $30.00".
                lines.Add(new PrintLine { text = $"Balance Due: {order.BalanceDue - payment.AuthorizedAmount:c}", size = "small", align = "right" });
            }
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"----------------", size = "tiny", align = "center" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());

            // The payment method text itself, followed by a colon, is the title of this section.
            lines.Add(new PrintLine { text = $"{payment.PaymentMethod}:", size = "small", align = "left" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"Amount: {payment.BaseAmount:c}", size = "tiny", align = "left" });
            lines.Add(new PrintLine { text = $"Tip: {payment.Tip:c}", size = "tiny", align = "half" });
            lines.Add(PrintLine.CarriageReturn());
            // Total is AuthorizedAmount, the same value that is subtracted from BalanceDue above.
            lines.Add(new PrintLine { text = $"Total: {payment.AuthorizedAmount:c}", size = "small", align = "left" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = "Thank you for your business!", size = "tiny", align = "center" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}", align = "center", size = "tiny" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            var data = new PrintData();
            data.lines = lines;

            try
            {
                return await _printService.PrintAsync(data, printerIp, port, timeoutMs) > 0;
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine($"Printer connection timeout: {ex.Message}");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error printing payment receipt: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Prints a full receipt for an order. It holds the header, the items, an order total that
        /// includes tips, one block for each recorded payment, and the review QR code whenever a
        /// ReviewUrl is set. Card payments with no tip also get tip, total and signature blanks.
        /// </summary>
        public async Task<bool> PrintReceiptAsync(SaleOrderDto order, string printerIp, int port = 9001, int timeoutMs = 5000)
        {
            var lines = new List<PrintLine>();

            // The header wait also means _receiptSetting has been loaded before the ReviewUrl
            // check near the end, which has no caller flag.
            lines.AddRange(await BusinessHeader());
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"Order: " + order.OrderNumber, size = "small", align = "left" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"Date: {DateTime.Now:g}", size = "tiny", align = "left" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = "Name", size = "tiny", align = "left" });
            lines.Add(new PrintLine { text = "Price", size = "tiny", align = "2/3" });
            lines.Add(PrintLine.CarriageReturn());
            //  line item of the sale order
            foreach (var item in order.SaleOrderItems)
            {
                lines.Add(new PrintLine { text = item.ProductName ?? "", size = "tiny", align = "left" });
                lines.Add(new PrintLine { text = $"{item.Price:c}", size = "tiny", align = "2/3" });
                lines.Add(PrintLine.CarriageReturn());

                string tip = item.Tip > 0 ? $"Tip: {item.Tip:c}" : string.Empty;
                lines.Add(new PrintLine { text = $"({item.TechUserName}) {tip}", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
            }

            lines.Add(PrintLine.CarriageReturn());
            // The total here is Subtotal plus Tips; for example, 60.00 + 12.00 prints "Total:
            // $72.00". The payment slips print the subtotal alone.
            lines.Add(new PrintLine { text = $"Total: {order.Subtotal + order.Tips:c}", size = "small", align = "right" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"----------------", size = "tiny", align = "center" });
            lines.Add(PrintLine.CarriageReturn());

            // Each payment on the order gets its own block, in list order. An order with no
            // payments goes straight to the closing lines.
            foreach (var payment in order.Payments)
            {
                lines.Add(new PrintLine { text = $"Payment Method: {payment.PaymentMethod}", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
                // Only the exact value "CreditCard" shows card type, last four digits, auth code,
                // transaction number and time. Other methods print only the method name and the
                // amounts.
                if (payment.PaymentMethod == "CreditCard")
                {
                    lines.Add(new PrintLine { text = $"Card: {payment.CardType} **** {payment.Last4Digits}", size = "tiny", align = "left" });
                    lines.Add(new PrintLine { text = $"Auth Code: {payment.AuthCode}", size = "tiny", align = "half" });
                    lines.Add(PrintLine.CarriageReturn());

                    lines.Add(new PrintLine { text = $"Trans#: {payment.TransNum}", size = "tiny", align = "left" });
                    // Payment time is formatted as stored, without the ToLocalTime conversion used
                    // on the check-in and shift times.
                    lines.Add(new PrintLine { text = $"Time: {payment.Time:g}", size = "tiny", align = "half" });
                    lines.Add(PrintLine.CarriageReturn());
                }

                lines.Add(PrintLine.CarriageReturn());

                lines.Add(new PrintLine { text = $"Amount: {payment.BaseAmount:c}", size = "tiny", align = "left" });
                lines.Add(new PrintLine { text = $"Tip: {payment.Tip:c}", size = "tiny", align = "half" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = $"Paid Amount: {payment.AuthorizedAmount:c}", size = "Medium", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());

                // Blanks are printed for each card payment that recorded no tip, so an order with
                // two untipped card payments gets two sets.
                if (payment.PaymentMethod == "CreditCard" && payment.Tip == 0)
                {
                    lines.Add(new PrintLine { text = "Tip:______________________", size = "tiny", align = "left" });
                    lines.Add(PrintLine.CarriageReturn());
                    lines.Add(PrintLine.CarriageReturn());
                    lines.Add(new PrintLine { text = "Total:____________________", size = "tiny", align = "left" });
                    lines.Add(PrintLine.CarriageReturn());
                    lines.Add(PrintLine.CarriageReturn());
                    lines.Add(new PrintLine { text = "Signature:_______________________", size = "tiny", align = "center" });
                    lines.Add(PrintLine.CarriageReturn());
                }
            }
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = "Thank you for your business!", size = "tiny", align = "center" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}", align = "center", size = "tiny" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            // No caller flag here: the QR block is printed whenever ReviewUrl is not the empty
            // string.
            if (_receiptSetting.ReviewUrl!=string.Empty)
            {
                lines.Add(new PrintLine { text = $"Please scan to rate your experience", size = "tiny", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = _receiptSetting.ReviewUrl, size = "tiny", type = "qr",  align = "2/3" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());
            }

            var data = new PrintData();
            data.lines = lines;

            try
            {
                return await _printService.PrintAsync(data, printerIp, port, timeoutMs) > 0;
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine($"Printer connection timeout: {ex.Message}");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error printing receipt: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Prints a check-in slip. It holds the check-in number, the local date and time, the
        /// customer's name and phone (the phone also as a QR code), an optional email, requested
        /// categories, a special request, internal notes and, for appointments, the booked services
        /// with empty tip fields. It ends with a thank-you line and the review QR code when a
        /// ReviewUrl is set.
        /// </summary>
        public async Task<bool> PrintSignInReceiptAsync(CustomerSignInDto signInDto, string printerIp, int port, int timeoutMs = 5000)
        {
            var lines = new List<PrintLine>();

            lines.AddRange(await BusinessHeader());
            lines.Add(new PrintLine { text = $"Check-In #: {signInDto.Id}", size = "small", align = "center" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            // ToLocalTime treats an Unspecified DateTime as UTC and leaves one already marked
            // Local unchanged; the date and time are then formatted separately.
            lines.Add(new PrintLine { text = "Date: " + signInDto.Time.ToLocalTime().ToString("MM/dd/yyyy"), size = "tiny" });
            lines.Add(new PrintLine { text = "Time: " + signInDto.Time.ToLocalTime().ToString("hh:mm tt"), size = "tiny", align = "half" });
            lines.Add(PrintLine.CarriageReturn());
            // A missing first or last name leaves only the separating space in its place.
            string fullName = $"{signInDto.FirstName} {signInDto.LastName}";
            lines.Add(new PrintLine { text = $"Customer: {fullName}", size = "tiny" });
            lines.Add(PrintLine.CarriageReturn());
            // The pattern is not anchored, so the first run of ten digits is formatted and all
            // other characters are kept. "5551234567" becomes "(555) 123-4567", while
            // "555-123-4567" has no ten-digit run and prints unchanged.
            string formattedPhone = System.Text.RegularExpressions.Regex.Replace(signInDto.Phone, @"(\d{3})(\d{3})(\d{4})", "($1) $2-$3");
            lines.Add(new PrintLine { text = $"Phone: {formattedPhone}", size = "tiny" });
            lines.Add(PrintLine.CarriageReturn());
            // The QR code carries the raw Phone value, not the formatted one.
            lines.Add(new PrintLine { text = signInDto.Phone, size = "tiny", type = "qr", align = "right" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            // The email line gets a blank line before it and no carriage return after it; the next
            // section starts with its own carriage return.
            if (!string.IsNullOrEmpty(signInDto.EmailAddress))
            {
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = $"Email: {signInDto.EmailAddress}", size = "tiny" });
            }

            // Extract and display selected categories from Request if they exist
            if (!string.IsNullOrEmpty(signInDto.Request) && signInDto.Request.Contains("Requested Categories:"))
            {
                try
                {
                    // Splits on '\n' only; the Trim below removes a trailing '\r' from the
                    // categories line.
                    var requestLines = signInDto.Request.Split('\n');
                    // Only the first line that contains the marker is used for this section; every
                    // marker line is dropped from the special request below.
                    var selectedCategoriesLine = requestLines.FirstOrDefault(l => l.Contains("Requested Categories:"));
                    if (!string.IsNullOrEmpty(selectedCategoriesLine))
                    {
                        // Example: "Requested Categories: Nails, Hair" becomes "Nails, Hair". A
                        // marker with nothing after it prints no section.
                        var selectedCategories = selectedCategoriesLine.Replace("Requested Categories:", "").Trim();
                        if (!string.IsNullOrEmpty(selectedCategories))
                        {
                            lines.Add(PrintLine.CarriageReturn());
                            lines.Add(new PrintLine
                            {
                                text = "REQUESTED SERVICES:",
                                size = "tiny",
                                align = "left"
                            });
                            lines.Add(PrintLine.CarriageReturn());
                            lines.Add(new PrintLine
                            {
                                text = selectedCategories,
                                size = "tiny",
                                align = "left"
                            });
                            lines.Add(PrintLine.CarriageReturn());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A parsing error drops only the categories section; the rest of the slip is
                    // still printed.
                    Console.WriteLine($"Error parsing selected categories: {ex.Message}");
                }
            }

            lines.Add(PrintLine.CarriageReturn());
            // A null or empty Request prints "None" below. A Request that holds only the
            // categories line prints neither "None" nor a Special Request line.
            if (!string.IsNullOrEmpty(signInDto.Request))
            {
                var plainTextRequest = signInDto.Request;
                if (plainTextRequest.Contains("Requested Categories:"))
                {
                    // Remove the "Requested Categories:" line since we show it separately
                    var lines_temp = plainTextRequest.Split('\n');
                    // Blank lines are dropped along with every marker line, so "Requested
                    // Categories: Nails\nPlease be gentle\n" leaves "Please be gentle".
                    var filteredLines = lines_temp.Where(l => !l.Contains("Requested Categories:") && !string.IsNullOrWhiteSpace(l)).ToArray();
                    if (filteredLines.Any())
                    {
                        // The remaining lines are joined again with '\n' in their original order.
                        plainTextRequest = string.Join("\n", filteredLines).Trim();
                    }
                    else
                    {
                        plainTextRequest = string.Empty;
                    }
                }

                if (!string.IsNullOrEmpty(plainTextRequest))
                {
                    // No size or alignment is set, so this entry keeps PrintLine's default values
                    // for them.
                    lines.Add(new PrintLine { text = $"Special Request: {plainTextRequest}" });
                }
            }
            else
                lines.Add(new PrintLine { text = $"None", size = "tiny" });
            // Internal notes are printed on the slip whenever Notes is non-empty.
            if (!string.IsNullOrEmpty(signInDto.Notes))
            {
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = $"Internal Notes: {signInDto.Notes}", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
            }

            lines.Add(PrintLine.CarriageReturn());  // Empty line before divider
            lines.Add(new PrintLine { text = $"------------------------", align = "center" });
            lines.Add(PrintLine.CarriageReturn());  // Empty line after divider
            // If this is an appointment with an ID, show the services
            if (signInDto.IsAppointment && signInDto.AppointmentId != null)
            {
                lines.Add(PrintLine.CarriageReturn());  // Empty line before appointment header
                lines.Add(new PrintLine
                {
                    text = $"Appointment #: {signInDto.AppointmentId}",
                    size = "tiny"
                });

                try
                {
                    // Get the appointment details from the appointment service
                    var appointmentDetails = await _appointmentService.GetAppointmentByIdAsync(signInDto.AppointmentId.Value);

                    // A null result falls back to four blank service blocks instead of a list of
                    // services.
                    if (appointmentDetails != null)
                    {
                        lines.Add(PrintLine.CarriageReturn());  // Empty line before services

                        // Each service gets a block with the product name, the staff member's full
                        // name and an empty tip field. A null Product or Staff throws, and the
                        // catch below then appends the blank blocks after any services already
                        // added.
                        foreach (var service in appointmentDetails.Services)
                        {
                            lines.Add(new PrintLine
                            {
                                text = $" Service: {service.Product.Name}",
                                size = "tiny",
                                align = "left"
                            });
                            lines.Add(PrintLine.CarriageReturn());
                            lines.Add(new PrintLine
                            {
                                text = $" tech: {service.Staff.FullName}",
                                size = "tiny",
                                align = "left"
                            });
                            // The tip field is left empty on every service, even when the
                            // appointment is found.
                            lines.Add(new PrintLine
                            {
                                text = $"tip: ",
                                size = "tiny",
                                align = "2/3"
                            });

                            lines.Add(PrintLine.CarriageReturn());
                            lines.Add(PrintLine.CarriageReturn());  // Extra space between services
                        }
                    }
                    else
                    {
                        // Fallback if appointment not found
                        for (int i = 0; i < 4; i++)
                        {
                            // Each pass adds one empty Service, tech and tip block, so the slip
                            // has four to fill in.
                            lines.Add(PrintLine.CarriageReturn());
                            lines.Add(new PrintLine
                            {
                                text = $"Service: ",
                                size = "tiny",
                                align = "left"
                            });
                            lines.Add(PrintLine.CarriageReturn());
                            lines.Add(new PrintLine
                            {
                                text = $"tech: ",
                                size = "tiny",
                                align = "left"
                            });
                            lines.Add(new PrintLine
                            {
                                text = $"tip: ",
                                size = "tiny",
                                align = "2/3"
                            });

                            lines.Add(PrintLine.CarriageReturn());
                            lines.Add(PrintLine.CarriageReturn());  // Extra space between services
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The same four blank blocks are added when the lookup or the service listing
                    // throws; the exception is not logged.
                    for (int i = 0; i < 4; i++)
                    {
                        lines.Add(PrintLine.CarriageReturn());
                        lines.Add(new PrintLine
                        {
                            text = $"Service: ",
                            size = "tiny",
                            align = "left"
                        });
                        lines.Add(PrintLine.CarriageReturn());
                        lines.Add(new PrintLine
                        {
                            text = $"tech: ",
                            size = "tiny",
                            align = "left"
                        });
                        lines.Add(new PrintLine
                        {
                            text = $"tip: ",
                            size = "tiny",
                            align = "2/3"
                        });
                        lines.Add(PrintLine.CarriageReturn());
                        lines.Add(PrintLine.CarriageReturn());  // Extra space between services
                    }
                }
            }


            lines.Add(new PrintLine { text = "Thank you for checking in!", align = "center", size = "tiny" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(new PrintLine { text = $"Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}", align = "center", size = "tiny" });
            lines.Add(PrintLine.CarriageReturn());
            lines.Add(PrintLine.CarriageReturn());
            // As in the order receipt, the review QR code needs only a ReviewUrl that is not the
            // empty string.
            if (_receiptSetting.ReviewUrl != string.Empty)
            {
                lines.Add(new PrintLine { text = $"Please scan to rate your experience", size = "tiny", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = _receiptSetting.ReviewUrl, size = "tiny", type = "qr", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());
            }
            lines.Add(PrintLine.CarriageReturn());

            var data = new PrintData();
            data.lines = lines;

            try
            {
                return await _printService.PrintAsync(data, printerIp, port, timeoutMs) > 0;
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine($"Printer connection timeout: {ex.Message}");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error printing sign-in receipt: {ex.Message}");
                return false;
            }
        }


        /// <summary>
        /// Prints a payout report for one staff member over a date range. It holds the total
        /// revenue and commission rate, one row per day sorted by date, column totals, check and
        /// cash pay, the total payout and a signature line.
        /// </summary>
        public async Task<bool> PrintStaffPayoutReportAsync(UserRevenueDto staffData, IEnumerable<UserDailyRevenueDto> dailyRevenueData, DateTime startDate, DateTime endDate, string printerIp, int port = 9100, int timeoutMs = 5000)
        {
            try
            {
                // Just check for null data, don't check for IEnumerable.Count()
                if (staffData == null)
                {
                    // A null staffData is logged and returns false before anything is sent to the
                    // printer.
                    Console.WriteLine("Error: Staff data is null");
                    return false;
                }

                var lines = new List<PrintLine>();

                // Building happens inside the try, so an exception from the settings load in
                // BusinessHeader also becomes false here.
                lines.AddRange(await BusinessHeader());
                lines.Add(new PrintLine { text = "STAFF PAYOUT", size = "small", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());

                lines.Add(new PrintLine { text = $"Staff: {staffData.UserName}", size = "small", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
                // startDate and endDate are only printed; the daily rows are not filtered by them.
                lines.Add(new PrintLine { text = $"Period: {startDate:MM/dd/yyyy} - {endDate:MM/dd/yyyy}", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
                // Revenue is summed from the unsorted input. A null dailyRevenueData throws here,
                // and the general handler below turns that into false.
                lines.Add(new PrintLine { text = $"Revenue: {dailyRevenueData.Sum(x => x.ServiceRevenue):c}", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
                // P0 formats the stored fraction as a whole percentage; for example, 0.45 prints
                // as 45% in en-US.
                lines.Add(new PrintLine { text = $"Commission Rate: {staffData.CommissionRate:P0}", size = "tiny", align = "left" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = $"------------------------", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                // The first heading entry carries both Date and Revenue, matching the left entry
                // of each daily row, which holds date, revenue and service count.
                lines.Add(new PrintLine { text = "Date     Revenue ", size = "tiny", align = "left" });
                lines.Add(new PrintLine { text = "Tips", size = "tiny", align = "half" });
                lines.Add(new PrintLine { text = "Comm.", size = "tiny", align = "2/3" });
                lines.Add(PrintLine.CarriageReturn());
                // Sorted once into a list, so the rows and every total below read the same
                // materialized sequence.
                var dailyRevenue = dailyRevenueData.OrderBy(x => x.Date).ToList();
                foreach (var day in dailyRevenue)
                {
                    // The date uses MM/dd/yy and is followed by the revenue and the service count
                    // in parentheses, e.g. "$250.00 (4)" for four services.
                    lines.Add(new PrintLine { text = $"{day.Date:MM/dd/yy} {day.ServiceRevenue:c} ({day.ServiceCount})", size = "tiny", align = "left" });
                    lines.Add(new PrintLine { text = $"{day.Tips:c}", size = "tiny", align = "half" });
                    lines.Add(new PrintLine { text = $"{day.Commission:c}", size = "tiny", align = "2/3" });
                    lines.Add(PrintLine.CarriageReturn());
                }

                lines.Add(PrintLine.CarriageReturn());
                // Column totals for revenue, tips and commission over all days; the revenue total
                // equals the Revenue line printed above.
                lines.Add(new PrintLine { text = $"TOTAL : {dailyRevenue.Sum(x => x.ServiceRevenue):c}", size = "tiny", align = "left" });
                lines.Add(new PrintLine { text = $"{dailyRevenue.Sum(x => x.Tips):c}", size = "tiny", align = "half" });
                lines.Add(new PrintLine { text = $"{dailyRevenue.Sum(x => x.Commission):c}", size = "tiny", align = "2/3" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());
                // Check and cash pay are summed per day from their own fields, separately from the
                // commission and tips.
                decimal cashPay = dailyRevenue.Sum(x => x.CashPay);
                decimal checkPay = dailyRevenue.Sum(x => x.CheckPay);
                lines.Add(new PrintLine { text = "Check Pay", size = "tiny", align = "left" });
                lines.Add(new PrintLine { text = $"{checkPay:C}", size = "tiny", align = "2/3" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = "Cash Pay", size = "tiny", align = "left" });
                lines.Add(new PrintLine { text = $"{cashPay:C}", size = "tiny", align = "2/3" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = $"------------------------", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = $"TOTAL PAYOUT", size = "small", align = "left" });
                // TOTAL PAYOUT is the sum of each day's TotalRevenue field as supplied, not a
                // value computed here from commission and tips.
                decimal totalPay = dailyRevenue.Sum(x => x.TotalRevenue);
                lines.Add(new PrintLine { text = $"{totalPay:C}", size = "large", align = "2/3" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = $"X_______________________________", size = "tiny", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = "Signature", size = "tiny", align = "center" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(new PrintLine { text = $"Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}", align = "center", size = "tiny" });
                lines.Add(PrintLine.CarriageReturn());
                lines.Add(PrintLine.CarriageReturn());

                var data = new PrintData
                {
                    lines = lines
                };

                // Success is a positive PrintAsync result. This method, like the shift and batch
                // reports, defaults to port 9100, while the receipt methods default to 9001.
                return (await _printService.PrintAsync(data, printerIp, port, timeoutMs)) > 0;
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine($"Printer connection timeout: {ex.Message}");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error printing staff payout report: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Prints one staff member's shift report. It shows the sign-in and sign-out times, the
        /// duration, each service with price times quantity and tip, the totals, the commission
        /// rate, the commission with tips, and the total earnings. The header and lines are built
        /// before the try, so only errors from printing become false.
        /// </summary>
        public async Task<bool> PrintShiftReportAsync(ShiftReportDto shiftReport, string printerIp, int port = 9100, int timeoutMs = 5000)
        {
            var printLines = new List<PrintLine>();

            // The header is awaited outside the try, as in the receipt methods.
            printLines.AddRange(await BusinessHeader());
            printLines.Add(new PrintLine { text = "STAFF SHIFT REPORT", size = "small", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = $"Date: {DateTime.Now:g}", size = "tiny", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = "------------------------------", size = "tiny", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());

            // Staff and shift info
            printLines.Add(new PrintLine { text = $"Staff: {shiftReport.User.FullName}", size = "small", align = "left" });
            printLines.Add(PrintLine.CarriageReturn());
            // Sign-in time is converted to local time and printed in the general short format.
            printLines.Add(new PrintLine { text = $"Shift StartTime: {shiftReport.Shift.SignInTime.ToLocalTime():g}", size = "tiny", align = "left" });
            printLines.Add(PrintLine.CarriageReturn());
            // SignOutTime is nullable, and an open shift prints "Shift EndTime: " with nothing
            // after it.
            printLines.Add(new PrintLine { text = $"Shift EndTime: {shiftReport.Shift.SignOutTime?.ToLocalTime():g}", size = "tiny", align = "left" });
            printLines.Add(PrintLine.CarriageReturn());
            // Hours and Minutes are the TimeSpan's components; for example, a span of 8:45 prints
            // "8h 45m", and seconds are dropped.
            printLines.Add(new PrintLine { text = $"Duration: {shiftReport.ShiftDuration.Hours}h {shiftReport.ShiftDuration.Minutes}m", size = "tiny", align = "left" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = "------------------------------", size = "tiny", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());

            // Services
            printLines.Add(new PrintLine { text = "SERVICES", size = "small", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = "Service", size = "tiny", align = "left" });
            printLines.Add(new PrintLine { text = "Price", size = "tiny", align = "half" });
            printLines.Add(new PrintLine { text = "Tip", size = "tiny", align = "2/3" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = "------------------------------", size = "small", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());

            foreach (var service in shiftReport.Services)
            {
                // Service name compact to avoid wrapping
                string serviceName = service.ServiceName;
                // Names longer than 20 characters are cut to 17 plus "...", so the result is
                // exactly 20 characters: "Deluxe Spa Pedicure Treatment" becomes "Deluxe Spa
                // Pedicu...".
                if (serviceName.Length > 20)
                    serviceName = serviceName.Substring(0, 17) + "...";

                printLines.Add(new PrintLine { text = $"{serviceName}", size = "tiny", align = "left" });
                // The price column is unit price times quantity; for example, 25.00 × 2 prints
                // $50.00.
                printLines.Add(new PrintLine { text = $"{service.Price * service.Quantity:C}", size = "tiny", align = "half" });
                printLines.Add(new PrintLine { text = $"{service.Tip:C}", size = "tiny", align = "2/3" });
                printLines.Add(PrintLine.CarriageReturn());

                // Second line for each service: the order number and the local short time.
                printLines.Add(new PrintLine { text = $"#{service.OrderNumber} - {service.Time.ToLocalTime():t}", size = "tiny", align = "left" });

                printLines.Add(PrintLine.CarriageReturn());
                printLines.Add(PrintLine.CarriageReturn());
            }

            printLines.Add(new PrintLine { text = "------------------------------", size = "tiny", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());

            // Summary
            printLines.Add(new PrintLine { text = "SUMMARY", size = "small", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());
            // Counts the service rows, not the sum of their quantities.
            printLines.Add(new PrintLine { text = $"Total Services: {shiftReport.Services.Count}", size = "tiny", align = "left" });

            // These two summary values come from the report object as supplied, not from summing
            // the rows above.
            printLines.Add(new PrintLine { text = $"{shiftReport.TotalServiceRevenue:c}", size = "tiny", align = "half" });
            printLines.Add(new PrintLine { text = $"{shiftReport.TotalTips:c}", size = "tiny", align = "2/3" });
            printLines.Add(PrintLine.CarriageReturn());

            // Commission
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = $"Commission Rate:", size = "tiny", align = "left" });
            printLines.Add(new PrintLine { text = $"{shiftReport.CommissionRate:P0}", size = "tiny", align = "half" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = $"Commission:", size = "tiny", align = "left" });
            printLines.Add(new PrintLine { text = $"{shiftReport.TotalCommission:C}", size = "tiny", align = "half" });
            // Tips appear again beside the commission, as the two parts of the earnings total
            // below.
            printLines.Add(new PrintLine { text = $"{shiftReport.TotalTips:c}", size = "tiny", align = "2/3" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = "------------------------------", size = "small", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());

            // Total Earnings
            printLines.Add(new PrintLine { text = $"TOTAL EARNINGS: {shiftReport.TotalCommission + shiftReport.TotalTips:C}", size = "medium", align = "left" });
            printLines.Add(PrintLine.CarriageReturn());

            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = "* This is not an official pay statement *", size = "tiny", align = "center" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(new PrintLine { text = $"Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}", align = "center", size = "tiny" });
            printLines.Add(PrintLine.CarriageReturn());
            printLines.Add(PrintLine.CarriageReturn());
            var data = new PrintData
            {
                lines = printLines
            };

            try
            {
                return await _printService.PrintAsync(data, printerIp, port, timeoutMs) > 0;
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine($"Printer connection timeout: {ex.Message}");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error printing shift report: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Prints the batch settlement text as one PrintLine, without the business header. The
        /// method is not async: it returns a task chained onto the stored settings task rather than
        /// awaiting it.
        /// </summary>
        public Task<bool> PrintBatchSettlementReportAsync(string batchReport, string printerIp, int port = 9100, int timeoutMs = 5000)
        {
            // A null or empty report returns an already completed true, and nothing is sent.
            if (string.IsNullOrEmpty(batchReport))
            {
                return Task.FromResult(true);
            }

            // Lines are added to data.lines instead of a list being assigned, as the other methods
            // do.
            var data = new PrintData();
            // The whole report goes into one entry with no size or alignment, so any line breaks
            // inside it are passed along unchanged.
            data.lines.Add(new PrintLine { text = batchReport });
            try
            {
                // The print starts once the settings load has finished (the printer type and
                // language come from it). The task is returned without being awaited, so a
                // timeout or failure is logged in the continuation and becomes false.
                return _settingTask.ContinueWith(_ => _printService.PrintAsync(data, printerIp, port, timeoutMs)).Unwrap()
                    .ContinueWith(t =>
                    {
                        // The first continuation runs however the settings task ended, including
                        // faulted, so a failed load does not stop this print, and Unwrap makes the
                        // chain follow PrintAsync itself. Result is read only after a completed
                        // print; a faulted or canceled one falls through to the log and returns
                        // false.
                        if (t.Status == TaskStatus.RanToCompletion)
                            return t.Result > 0;
                        // For a canceled print, Exception is null, so error is null and the
                        // general message has nothing after the colon.
                        var error = t.Exception?.GetBaseException();
                        Console.WriteLine(error is TimeoutException
                            ? $"Printer connection timeout: {error.Message}"
                            : $"Error printing batch settlement report: {error?.Message}");
                        return false;
                    });
            }
            catch (TimeoutException ex)
            {
                // These handlers see only exceptions thrown while the chain is being set up;
                // failures of the print itself arrive in the continuation above.
                Console.WriteLine($"Printer connection timeout: {ex.Message}");
                return Task.FromResult(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error printing batch settlement report: {ex.Message}");
                return Task.FromResult(false);
            }
        }
    }
}
