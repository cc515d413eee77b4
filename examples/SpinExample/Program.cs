// Sale, tip adjust, void, batch summary and settle through AddSpinServices against the SPin endpoint (e.g. the
// stand-in in stubs/BackendApi). The endpoint is a setting: dotnet run --project examples/SpinExample -- http://127.0.0.1:5080/api/spin
using Microsoft.Extensions.DependencyInjection;
using Prinozo.Integration.SPin.Extensions;
using Prinozo.Integration.SPin.Models;
using Prinozo.Integration.SPin.Services;

var services = new ServiceCollection().AddLogging();
services.AddSpinServices(settings => settings.BaseUrl = args.ElementAtOrDefault(0) ?? "http://127.0.0.1:5080/api/spin");
using var provider = services.BuildServiceProvider();
var spin = provider.CreateScope().ServiceProvider.GetRequiredService<ISpinService>();
const string authKey = "AUTHKEY", registerId = "1";

// Prints each response the same way, whichever call produced it.
void Show(string step, response r) => Console.WriteLine(
    $"{step}: ResultCode={r.ResultCode} {r.RespMSG} TransNum={r.TransNum} Amount={r.Amount} Tip={r.Tip} Total={r.TotalAmt} {r.CardType} {r.AcntLast4} {r.TransReport}");

// A 25.00 sale with a 3.00 tip; its TransNum, RefId and AcntLast4 are passed on to the tip adjust
// below.
var sale = await spin.SaleAsync(new Prinozo.Integration.SPin.Models.Sale.request(authKey, registerId, "INV-1", 25.00m, 3.00m));
Show("Sale 25.00 + 3.00 tip", sale);
// Refers back to the first sale by TransNum and RefId, keeping the 25.00 amount and replacing the
// tip with 5.00.
Show("Tip adjust to 5.00", await spin.AdjustTipAsync(
    new Prinozo.Integration.SPin.Models.TipAdjust.request(authKey, registerId, sale.TransNum, sale.RefId, 25.00m, 5.00m, sale.AcntLast4)));
// A second sale with no tip, so that only the void touches it.
var second = await spin.SaleAsync(new Prinozo.Integration.SPin.Models.Sale.request(authKey, registerId, "INV-2", 40.00m));
Show("Sale 40.00", second);
// The void reuses the Sale request type with transType "Void". It passes the second sale's RefId
// where the sales passed an invoice number.
Show("Void of that sale", await spin.VoidTransactionAsync(
    new Prinozo.Integration.SPin.Models.Sale.request(authKey, registerId, second.RefId, 40.00m, transType: "Void")));
// Summary and settle share the Status request type and differ only in their two strings.
Show("Batch summary", await spin.BatchSummaryAsync(new Prinozo.Integration.SPin.Models.Status.request(authKey, registerId, "Report", "Summary")));
Show("Settle", await spin.SettleBatchAsync(new Prinozo.Integration.SPin.Models.Status.request(authKey, registerId, "Settle", "Close")));
