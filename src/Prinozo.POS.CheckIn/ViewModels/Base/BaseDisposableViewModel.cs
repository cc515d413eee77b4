using CommunityToolkit.Mvvm.ComponentModel;

namespace Prinozo.POS.CheckIn.ViewModels.Base;

/// <summary>
/// A view model that frees what it holds once, when its page lets it go.
/// </summary>
public abstract class BaseDisposableViewModel : ObservableObject, IDisposable
{
    protected bool IsDisposed { get; private set; }

    public void Dispose()
    {
        if (IsDisposed) return;
        OnDisposing();
        IsDisposed = true;
        GC.SuppressFinalize(this);
    }

    protected virtual void OnDisposing()
    {
    }
}
