// Stand-in for CommunityToolkit.Maui's Popup (not served): a content holder that a page shows with
// ShowPopupAsync and that hands its Close(result) value back to the awaiting caller. No platform
// window is drawn; a host reads PopupExtensions.OpenPopups to show it.
namespace CommunityToolkit.Maui.Views;

[ContentProperty(nameof(Content))]
public partial class Popup : Element
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(
        nameof(Content), typeof(View), typeof(Popup), propertyChanged: OnContentChanged);

    public static readonly BindableProperty ColorProperty = BindableProperty.Create(
        nameof(Color), typeof(Color), typeof(Popup), Colors.White);

    readonly TaskCompletionSource<object?> result = new();

    public View? Content
    {
        get => (View?)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    /// <summary>Completes with the value given to <see cref="Close"/>.</summary>
    public Task<object?> Result => result.Task;

    public void Close(object? result = null)
    {
        PopupExtensions.OpenPopups.Remove(this);
        this.result.TrySetResult(result);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (Content is not null)
            SetInheritedBindingContext(Content, BindingContext);
    }

    static void OnContentChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        var popup = (Popup)bindable;
        if (oldValue is View oldView)
            popup.RemoveLogicalChild(oldView);
        if (newValue is View newView)
        {
            popup.AddLogicalChild(newView);
            SetInheritedBindingContext(newView, popup.BindingContext);
        }
    }
}
