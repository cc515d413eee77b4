// Stand-in for CommunityToolkit.Maui's EventToCommandBehavior (not served): runs a command when the
// named event of the element it is attached to fires.
using System.Reflection;
using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

    private Delegate? _handler;
    private EventInfo? _event;

    /// <summary>
    /// A plain property here, read only when the behavior is attached; in the toolkit EventName is
    /// bindable, and changing it moves the handler to the new event.
    /// </summary>
    public string EventName { get; set; } = string.Empty;

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnElementBindingContextChanged;
        _event = bindable.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
        var run = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!;
        _handler = run.CreateDelegate(_event.EventHandlerType!, this);
        _event.AddEventHandler(bindable, _handler);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        _event?.RemoveEventHandler(bindable, _handler);
        bindable.BindingContextChanged -= OnElementBindingContextChanged;
        base.OnDetachingFrom(bindable);
    }

    private void OnElementBindingContextChanged(object? sender, EventArgs e) => BindingContext = ((BindableObject)sender!).BindingContext;

    private void OnEvent(object? sender, object? eventArgs)
    {
        // Event arguments go to the command unconverted, since this stub has no
        // EventArgsConverter, which the toolkit applies when no CommandParameter is set.
        var parameter = CommandParameter ?? eventArgs;
        if (Command?.CanExecute(parameter) == true)
            Command.Execute(parameter);
    }
}
