namespace Prinozo.POS.Salon.ViewModels.Base;

/// <summary>
/// A view model that releases what it holds when disposed: derived classes free their resources
/// in OnDisposing, which runs once.
/// </summary>
public abstract class BaseDisposableViewModel : ObservableObject, IDisposable
{
    private bool _disposed;

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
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
