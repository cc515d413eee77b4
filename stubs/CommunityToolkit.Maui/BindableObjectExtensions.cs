// Stand-in for CommunityToolkit.Maui.Markup's typed Bind (not served): binds a property to the path
// the getter reads (e.g. vm => vm.Total becomes "Total"); with a setter the binding is two-way. A
// getter that is not a property path (e.g. a method call) is run on the binding context itself.
using System.Linq.Expressions;

namespace CommunityToolkit.Maui.Markup;

public static class BindableObjectExtensions
{
    public static TBindable Bind<TBindable, TBindingContext, TSource>(
        this TBindable bindable,
        BindableProperty targetProperty,
        Expression<Func<TBindingContext, TSource>> getter,
        Action<TBindingContext, TSource>? setter = null,
        BindingMode mode = BindingMode.Default,
        IValueConverter? converter = null,
        object? converterParameter = null,
        string? stringFormat = null,
        object? source = null) where TBindable : BindableObject
    {
        var path = new List<string>();
        var body = getter.Body;
        for (; body is MemberExpression member; body = member.Expression!)
            path.Insert(0, member.Member.Name);
        if (body != getter.Parameters[0])
        {
            path.Clear();
            converter = new GetterConverter<TBindingContext, TSource>(getter.Compile(), converter);
        }
        bindable.SetBinding(targetProperty, new Binding(path.Count == 0 ? "." : string.Join('.', path),
            setter != null && mode == BindingMode.Default ? BindingMode.TwoWay : mode, converter, converterParameter, stringFormat, source));
        return bindable;
    }

    private class GetterConverter<TBindingContext, TSource>(Func<TBindingContext, TSource> getter, IValueConverter? then) : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            var result = value is TBindingContext context ? getter(context) : default;
            return then == null ? result : then.Convert(result, targetType, parameter, culture);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
