namespace Prinozo.POS.Salon.ViewModels.Base;

/// <summary>
/// A view model that releases what it holds when disposed: derived classes free their resources
/// in OnDisposing, which runs once.
/// </summary>
public abstract class BaseDisposableViewModel : ObservableObject, IDisposable
{
    private static int _activeCount;
    private bool _disposed;

    protected BaseDisposableViewModel()
    {
        Interlocked.Increment(ref _activeCount);
    }

    /// <summary>View models created and not yet disposed (memory diagnostics).</summary>
    public static int ActiveCount => _activeCount;

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        Interlocked.Decrement(ref _activeCount);
        OnDisposing();
        GC.SuppressFinalize(this);
    }

    protected virtual void OnDisposing()
    {
    }

    protected static void ClearCollection<T>(ICollection<T>? collection)
    {
        collection?.Clear();
    }
}
