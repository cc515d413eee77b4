// Runs the printer library's own examples against a network receipt printer (e.g. the stand-in in stubs/Devices).
// The printer's address and port are settings: dotnet run --project examples/PrinterExample -- 127.0.0.1 9100
using Prinozo.Integration.Printer;

var address = args.ElementAtOrDefault(0) ?? "127.0.0.1";
var port = int.Parse(args.ElementAtOrDefault(1) ?? "9100");
await new PrinterIntegrationExample(address, port).RunAllExamples();
