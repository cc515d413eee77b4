// Stand-ins for the platform's Essentials (Preferences, SecureStorage, FileSystem), kept in memory
// and a temporary folder, its launcher and log (both report lines to the host), and do-nothing handlers for the window and pages (there is no native view).
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Storage;
using Microsoft.Extensions.Logging;

namespace MauiHost;

public class MemoryPreferences : IPreferences
{
    private readonly Dictionary<string, object?> _values = new();

    private static string Key(string key, string? sharedName) => $"{sharedName}/{key}";

    public bool ContainsKey(string key, string? sharedName = null) => _values.ContainsKey(Key(key, sharedName));
    public void Remove(string key, string? sharedName = null) => _values.Remove(Key(key, sharedName));
    /// <summary>
    /// Every stored value is removed, whatever sharedName is given, unlike the platform's
    /// Preferences, which clears only the named container.
    /// </summary>
    public void Clear(string? sharedName = null) => _values.Clear();
    public void Set<T>(string key, T value, string? sharedName = null) => _values[Key(key, sharedName)] = value;

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        _values.TryGetValue(Key(key, sharedName), out var value) && value != null
            ? value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T))
            : defaultValue;
}

public class MemorySecureStorage : ISecureStorage
{
    private readonly Dictionary<string, string> _values = new();

    public Task<string?> GetAsync(string key) => Task.FromResult(_values.TryGetValue(key, out var v) ? v : null);
    public Task SetAsync(string key, string value) { _values[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) => _values.Remove(key);
    public void RemoveAll() => _values.Clear();
}

public class TempFileSystem : IFileSystem
{
    private static readonly string Root = Directory.CreateTempSubdirectory("maui-host-").FullName;

    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(Root, "cache")).FullName;
    /// <summary>
    /// The folder is new for each run of the host, so app data does not carry over between runs as
    /// it does on a device.
    /// </summary>
    public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(Root, "data")).FullName;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>Named font sizes (Device.GetNamedSize) as the platforms' usual points.</summary>
public class FontSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 16, NamedSize.Large => 20,
        NamedSize.Title => 24, NamedSize.Subtitle => 18, NamedSize.Header => 14, NamedSize.Caption => 12, _ => 14
    };
}

public class HostApplicationHandler : ApplicationHandler
{
    protected override object CreatePlatformElement() => new();
}

public class HostWindowHandler : WindowHandler
{
    protected override object CreatePlatformElement() => new();
}

public class HostViewHandler : ViewHandler<IView, object>
{
    public HostViewHandler() : base(ViewMapper) { }

    protected override object CreatePlatformView() => new();
}

/// <summary>The platform's launcher: opening a file (e.g. an update package to install) is reported, not done.</summary>
public class HostLauncher(Action<string> report) : ILauncher
{
    /// <summary>
    /// Every uri is reported as openable, where the platform asks whether some app can handle it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { report($"opened {uri}"); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        report($"opened {request.File.FullPath} ({new FileInfo(request.File.FullPath).Length} bytes): {request.Title}");
        return Task.FromResult(true);
    }
}

/// <summary>The app's log (Information and up; not the framework's own), reported as lines.</summary>
public class HostLog(Action<string> report) : ILoggerProvider, ILogger
{
    public ILogger CreateLogger(string categoryName) => categoryName.StartsWith("System.") ? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance : this;
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Information;
    public void Dispose() { }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        if (IsEnabled(logLevel))
            report($"log {logLevel}: {formatter(state, exception)}{(exception == null ? "" : $" ({exception.GetType().Name}: {exception.Message})")}");
    }
}

/// <summary>The platform clipboard, in memory; what is copied is also written to the console.</summary>
public class MemoryClipboard : Microsoft.Maui.ApplicationModel.DataTransfer.IClipboard
{
    public string? Text { get; private set; }
    public bool HasText => !string.IsNullOrEmpty(Text);
    public event EventHandler<EventArgs>? ClipboardContentChanged;
    public Task<string?> GetTextAsync() => Task.FromResult(Text);

    public Task SetTextAsync(string? text)
    {
        Text = text;
        Console.WriteLine($"[clipboard] {text}");
        ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }
}
