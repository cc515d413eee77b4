// Stand-in for the SPin payment terminal service (POST api/spin/transaction): reads the XML <request>, answers an XML
// <response> built from it by TransType, and keeps the transactions of the open batch (collection "spinTransactions").
// Sale and Return are approved with the request's amounts; TipAdjust (by TransNum), Void and Status (by RefId) find a
// stored transaction or answer ResultCode 1; Report gives the batch totals and Settle totals and closes the batch.
// With no TransType, <printer> text is printed on the console and <UserChoice> (choices split by commas) is answered
// with the first choice, as a person at the terminal picks one.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace BackendApi;

public static class SpinRoutes
{
    private static int _batchNum = 1;

    public static void MapSpinRoutes(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        app.MapPost("api/spin/transaction", async (HttpRequest http) =>
        {
            var request = XDocument.Parse(await new StreamReader(http.Body).ReadToEndAsync()).Root!;
            string? Field(string name) => request.Element(name)?.Value;
            decimal Money(string name) => decimal.TryParse(Field(name), CultureInfo.InvariantCulture, out var m) ? m : 0;
            var reply = new XElement("response", new XElement("RefId", Field("RefId")),
                new XElement("TransType", Field("TransType")), new XElement("PaymentType", Field("PaymentType")));
            if (int.TryParse(Field("RegisterId"), out var registerId))
                reply.Add(new XElement("RegisterId", registerId));
            lock (store)
            {
                var batch = store["spinTransactions"].OfType<JsonObject>().Where(t => (int?)t["batch"] == _batchNum).ToList();
                var found = Field("TransType") == "TipAdjust"
                    ? batch.FirstOrDefault(t => (string?)t["transNum"] == Field("TransNum"))
                    : batch.FirstOrDefault(t => (string?)t["refId"] == Field("RefId") && (string?)t["type"] != "Return");
                switch (Field("TransType"))
                {
                    // Every sale and return is approved here with the amounts sent, while a real
                    // terminal reads a card and can decline.
                    case "Sale":
                    case "Return":
                        var added = store.Add("spinTransactions", new JsonObject
                        {
                            ["batch"] = _batchNum, ["type"] = Field("TransType"), ["refId"] = Field("RefId"),
                            ["amount"] = Money("Amount"), ["tip"] = Money("Tip"), ["voided"] = false,
                        });
                        added["transNum"] = added["id"]!.ToString();
                        return Approved(reply, added);
                    case "TipAdjust" or "Void" or "Status" when found != null && !(bool)found["voided"]!:
                        if (Field("TransType") == "TipAdjust") found["tip"] = Money("Tip");
                        if (Field("TransType") == "Void") found["voided"] = true;
                        return Approved(reply, found);
                    case "TipAdjust" or "Void" or "Status":
                        return Answer(reply, 1, "NOT FOUND", "Transaction not found");
                    case "Report":
                    case "Settle":
                        var open = batch.Where(t => !(bool)t["voided"]!).ToList();
                        decimal Total(string type) => open.Where(t => (string?)t["type"] == type).Sum(t => (decimal)t["amount"]! + (decimal)t["tip"]!);
                        reply.Add(new XElement("BatchNum", _batchNum), new XElement("TransReport", string.Create(CultureInfo.InvariantCulture,
                            $"TrnsCnt={open.Count},SaleAmt={Total("Sale"):0.00},ReturnAmt={Total("Return"):0.00},VoidAmt={batch.Where(t => (bool)t["voided"]!).Sum(t => (decimal)t["amount"]!):0.00}")));
                        if (Field("TransType") == "Settle") _batchNum++;
                        return Answer(reply, 0, "APPROVED", Field("TransType") == "Settle" ? "Batch closed" : "Batch summary");
                    case null when Field("printer") != null:
                        Console.WriteLine($"[SPin terminal prints] {Field("printer")}");
                        return Answer(reply, 0, "APPROVED", "Printed");
                    case null when Field("UserChoice") != null:
                        reply.Add(new XElement("UserChoice", Field("UserChoice")!.Split(',')[0].Trim()));
                        return Answer(reply, 0, "APPROVED", "User input");
                    default:
                        return Answer(reply, 1, "ERROR", $"Unknown TransType {Field("TransType")}");
                }
            }
        });
    }

    private static IResult Approved(XElement reply, JsonObject t)
    {
        var amount = (decimal)t["amount"]!;
        var tip = (decimal)t["tip"]!;
        var transNum = (int)t["id"]!;
        // The card type, last four digits, entry type, EMV data and auth code are fixed or built
        // from the transaction number in this stub, while a real terminal reports them from the
        // card presented and the issuer's answer.
        reply.Add(new XElement("TransNum", transNum), new XElement("AuthCode", $"A{transNum:00000}"),
            new XElement("PNRef", $"{_batchNum:000}{transNum:000000}"), new XElement("Voided", (bool)t["voided"]! ? "true" : "false"),
            new XElement("ExtData", string.Create(CultureInfo.InvariantCulture,
                $"Amount={amount:0.00},Tip={tip:0.00},TotalAmt={amount + tip:0.00},CardType=VISA,AcntLast4=1111,EntryType=Chip,InvNum={transNum}")),
            new XElement("EMVData", "AID=A0000000031010,TVR=0000000000,TSI=E800"));
        return Answer(reply, 0, "APPROVED", "Approved");
    }

    private static IResult Answer(XElement reply, int resultCode, string respMsg, string message)
    {
        reply.Add(new XElement("ResultCode", resultCode), new XElement("RespMSG", respMsg), new XElement("Message", message));
        return Results.Text(reply.ToString(), "application/xml");
    }
}
