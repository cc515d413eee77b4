// Stand-in for a Valor payment terminal on the LAN: reads one JSON request per connection and answers one JSON
// ValorResponse built from it. It keeps the transactions of the open batch: a sale or return is approved with the
// request's amounts and a new transaction number; a tip adjust or void of a number it doesn't hold (or already voided)
// is declined; a settle totals and closes the batch.
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Devices;

/// <summary>
/// A sale or return is approved whatever its amounts, and no card is read, unlike a real terminal,
/// which can decline.
/// </summary>
public class ValorTerminal(int port) : TcpDevice(port)
{
    private record Transaction(string Type, int Amount, int Tip, bool Voided = false);

    private readonly Dictionary<string, Transaction> _batch = new();
    private int _lastTranNo;
    private int _batchNo = 1;

    public ValorTerminal Start()
    {
        Listen();
        Console.WriteLine($"valor: listening on 127.0.0.1:{Port}");
        return this;
    }

    protected override async Task ServeAsync(TcpClient client)
    {
        var stream = client.GetStream();
        var received = new List<byte>();
        var buffer = new byte[1024];
        JsonObject? request = null;
        while (request == null)
        {
            var count = await stream.ReadAsync(buffer);
            if (count == 0) return;
            received.AddRange(buffer.Take(count));
            try { request = JsonNode.Parse(received.ToArray())!.AsObject(); }
            catch (JsonException) { }
        }
        JsonObject reply;
        lock (_batch) reply = Answer(request);
        Console.WriteLine($"valor: {request.ToJsonString()} -> {reply.ToJsonString()}");
        await stream.WriteAsync(Encoding.UTF8.GetBytes(reply.ToJsonString()));
    }

    private static int Cents(JsonObject request, string name) =>
        int.TryParse((string?)request[name], out var cents) ? cents : 0;

    private JsonObject Answer(JsonObject request)
    {
        var tranNo = (string?)request["TRAN_NO"] ?? "";
        switch ((string?)request["TRAN_CODE"])
        {
            case "1":
            case "5":
                var type = (string?)request["TRAN_CODE"] == "1" ? "SALE" : "RETURN";
                var added = new Transaction(type, Cents(request, "AMOUNT"), Cents(request, "TIP_AMOUNT"));
                tranNo = (++_lastTranNo).ToString();
                _batch[tranNo] = added;
                return Approved(tranNo, added);
            case "20":
            case "2":
                if (!_batch.TryGetValue(tranNo, out var held) || held.Voided)
                    return Declined($"Transaction {tranNo} not found");
                _batch[tranNo] = held = (string?)request["TRAN_CODE"] == "2"
                    ? held with { Voided = true, Type = "VOID" }
                    : held with { Tip = Cents(request, "TIP_AMOUNT") };
                return Approved(tranNo, held);
            case "9":
                var open = _batch.Values.Where(t => !t.Voided).ToList();
                var reply = new JsonObject
                {
                    ["STATE"] = 0, ["MSG"] = "BATCH SETTLED", ["TRAN_TYPE"] = "SETTLE", ["BATCH_NO"] = _batchNo++.ToString(),
                    ["TOTAL_TRAN_COUNT"] = open.Count,
                    ["TOTAL_AMOUNT"] = open.Sum(t => (t.Type == "RETURN" ? -1 : 1) * (t.Amount + t.Tip)),
                };
                _batch.Clear();
                return reply;
            default:
                return Declined($"Unknown TRAN_CODE {(string?)request["TRAN_CODE"]}");
        }
    }

    /// <summary>
    /// Every approval reports the same masked VISA card read by chip, whatever the request, where a
    /// real terminal reports the card that was presented.
    /// </summary>
    private JsonObject Approved(string tranNo, Transaction t) => new()
    {
        ["STATE"] = 0, ["MSG"] = "APPROVED", ["CODE"] = "00", ["TRAN_TYPE"] = t.Type, ["TRAN_NO"] = tranNo,
        ["BATCH_NO"] = _batchNo.ToString(), ["RRN"] = $"{_batchNo:000}{tranNo.PadLeft(9, '0')}",
        ["AMOUNT"] = t.Amount, ["TIP_AMOUNT"] = t.Tip, ["TOTAL_AMOUNT"] = t.Amount + t.Tip,
        ["MASKED_PAN"] = "XXXXXXXXXXXX1111", ["ISSUER"] = "VISA", ["ENTRY_MODE"] = "CHIP",
    };

    private static JsonObject Declined(string message) => new()
    {
        ["STATE"] = 1, ["MSG"] = "DECLINED", ["ERROR_CODE"] = "DECLINED", ["ERROR_MSG"] = message,
    };
}
