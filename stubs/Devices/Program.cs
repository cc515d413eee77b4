// Stand-ins for the shop's devices (not the real hardware): a receipt printer, a Valor payment terminal and a PAX
// payment terminal, each a TCP listener on 127.0.0.1 on the port given.
// Start: dotnet run --project stubs/Devices -- --printer 9100 --out printed --valor 9200 --pax 10009 [--pax-serial SN]
namespace Devices;

public static class Program
{
    public static async Task Main(string[] args)
    {
        string? Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
        if (Arg("--printer") is { } printerPort)
            new ReceiptPrinter(int.Parse(printerPort), Arg("--out") ?? "printed").Start();
        if (Arg("--valor") is { } valorPort)
            new ValorTerminal(int.Parse(valorPort)).Start();
        if (Arg("--pax") is { } paxPort)
            new PaxTerminal(int.Parse(paxPort), Arg("--pax-serial") ?? "PAX0000001").Start();
        await Task.Delay(Timeout.Infinite);
    }
}
