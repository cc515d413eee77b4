// Sale, tip adjust, void, return and settle on a Valor terminal (e.g. the stand-in in stubs/Devices).
// The terminal's address and port are settings: dotnet run --project examples/ValorExample -- 127.0.0.1 9200
using Prinozo.Integration.Valor.Models;
using Prinozo.Integration.Valor.Services;

var ip = args.ElementAtOrDefault(0) ?? "127.0.0.1";
var port = int.Parse(args.ElementAtOrDefault(1) ?? "9200");
IValorService valor = new ValorService();

void Show(string step, ValorResponse r) => Console.WriteLine(
    $"{step}: STATE={r.STATE} MSG={r.MSG} TRAN_NO={r.TRAN_NO} AMOUNT={r.AMOUNT} TIP={r.TIP_AMOUNT} TOTAL={r.TOTAL_AMOUNT} {r.ERROR_MSG}");

var sale = await valor.SaleAsync(new SaleRequest(12.34m, 1.00m, "INV-1", "SN-1"), ip, port);
Show("Sale 12.34 + 1.00 tip", sale);
Show("Tip adjust to 2.50", await valor.AdjustTipAsync(new TipAdjustRequest(2.50m, sale.TRAN_NO), ip, port));
var second = await valor.SaleAsync(new SaleRequest(20.00m, 0m, "INV-2", "SN-1"), ip, port);
Show("Sale 20.00", second);
Show("Void of that sale", await valor.VoidTransactionAsync(new VoidRequest(second.TRAN_NO), ip, port));
Show("Return 5.00", await valor.RefundTransactionAsync(new ReturnRequest(5.00m), ip, port));
var settle = await valor.SettleBatchAsync(new SettlementRequest(), ip, port);
Console.WriteLine($"Settle: STATE={settle.STATE} MSG={settle.MSG} BATCH_NO={settle.BATCH_NO} COUNT={settle.TOTAL_TRAN_COUNT} TOTAL={settle.TOTAL_AMOUNT}");
