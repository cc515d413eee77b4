// Stand-in for the MAUI platform host of the apps: starts the app named on the command line through
// its own MauiProgram.CreateMauiApp and acts as the screen on standard input and output.
// Start: dotnet run --project stubs/MauiHost -- checkin|salon [Preference=value ...] [secure:Key=value ...]
// Lines: tap TEXT | type PLACEHOLDER = TEXT | check N | pick [LIST] ITEM | go ROUTE | back | show | wait SECONDS
// Printed lines starting "# " are what the platform reports (the app's log, files opened).
using MauiHost;

Func<Action<IServiceCollection>, MauiApp>? createApp = args.FirstOrDefault() switch
{
    "checkin" => Prinozo.POS.CheckIn.MauiProgram.CreateMauiApp,
    "salon" => Prinozo.POS.Salon.MauiProgram.CreateMauiApp,
    _ => null
};
if (createApp == null)
{
    Console.Error.WriteLine("usage: MauiHost checkin|salon [Preference=value ...]");
    return 2;
}

var screen = new Screen();
foreach (var setting in args.Skip(1).Select(a => a.Split('=', 2)).Where(a => a.Length == 2))
    if (setting[0].StartsWith("secure:")) screen.SecureStorage.SetAsync(setting[0][7..], setting[1]);
    else screen.Preferences.Set(setting[0], setting[1]);
screen.Start(createApp);

var lines = new System.Collections.Concurrent.BlockingCollection<string>();
new Thread(() => { while (Console.ReadLine() is { } line) lines.Add(line); lines.CompleteAdding(); }) { IsBackground = true }.Start();

Console.Write(screen.Render());
while (true)
{
    string? line = null;
    while (!lines.IsCompleted && !lines.TryTake(out line, 50)) screen.Loop.RunUntilQuiet(TimeSpan.FromMilliseconds(10));
    if (line == null) break;
    Console.WriteLine($"> {line}");
    if (line.StartsWith("wait ", StringComparison.OrdinalIgnoreCase))
        screen.Loop.RunFor(TimeSpan.FromSeconds(double.Parse(line[5..])));
    else if (screen.Do(line) is { } message)
        Console.WriteLine($"! {message}");
    foreach (var error in screen.Errors) Console.WriteLine($"! {error}");
    screen.Errors.Clear();
    lock (screen.Reports)
    {
        foreach (var report in screen.Reports) Console.WriteLine($"# {report}");
        screen.Reports.Clear();
    }
    Console.Write(screen.Render());
}
return 0;
