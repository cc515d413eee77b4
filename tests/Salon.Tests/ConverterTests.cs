/*
 * Checks the page converters by calling Convert directly, passing the target type and parameter
 * that a binding would supply and comparing the colour, brush or bool that comes back.
 */
using System.Globalization;
using Prinozo.POS.Salon.Converters;
using Xunit;

namespace Salon.Tests;

/// <summary>The rules of the app's converters that pages bind through.</summary>
public class ConverterTests
{
    /// <summary>
    /// The invariant culture keeps the results the same whatever culture the test machine uses.
    /// </summary>
    private static object? Convert(IValueConverter converter, object? value, Type target, object? parameter = null) =>
        converter.Convert(value, target, parameter, CultureInfo.InvariantCulture);

    [Fact]
    public void Bool_colours_come_from_the_parameter()
    {
        var converter = new BoolToColorConverter();
        // The parameter holds the true and false colours separated by a semicolon. With only one
        // colour given, false yields Transparent.
        Assert.Equal(Color.FromArgb("#34C759"), Convert(converter, true, typeof(Color), "#34C759;#FF3B30"));
        Assert.Equal(Color.FromArgb("#FF3B30"), Convert(converter, false, typeof(Color), "#34C759;#FF3B30"));
        Assert.Equal(Colors.Transparent, Convert(converter, false, typeof(Color), "#34C759"));
    }

    [Fact]
    public void Selection_background_gives_a_brush_for_a_brush_target()
    {
        var converter = new BoolToBackgroundConverter();
        // This parameter is split on a comma. A Brush target gets the colour wrapped in a
        // SolidColorBrush, and a Color target gets the bare colour.
        var stroke = Assert.IsType<SolidColorBrush>(Convert(converter, true, typeof(Brush), "Blue,LightGray"));
        Assert.Equal(Colors.Blue, stroke.Color);
        Assert.Equal(Colors.LightGray, Convert(converter, false, typeof(Color), "Blue,LightGray"));
    }

    [Theory]
    [InlineData(2, "2", true)]
    [InlineData(2, "3", false)]
    public void Wizard_steps_up_to_the_current_one_are_marked(int current, string step, bool marked)
    {
        // The step arrives as a string parameter: step 2 is marked when the current step is 2, and
        // step 3 is not.
        Assert.Equal(marked ? Color.FromArgb("#8B7765") : Colors.LightGray, Convert(new StepToBrushConverter(), current, typeof(Color), step));
    }

    [Fact]
    public void Text_and_number_checks()
    {
        Assert.Equal(false, Convert(new InverseBoolConverter(), true, typeof(bool)));
        Assert.Equal(true, Convert(new StringNotEmptyConverter(), "a", typeof(bool)));
        Assert.Equal(false, Convert(new StringNotEmptyConverter(), "", typeof(bool)));
        Assert.Equal(false, Convert(new IntToBoolConverter(), 0, typeof(bool)));
        // Text that cannot be read as a colour gives Transparent rather than an exception.
        Assert.Equal(Colors.Transparent, Convert(new StringToColorConverter(), "not a colour", typeof(Color)));
    }
}
