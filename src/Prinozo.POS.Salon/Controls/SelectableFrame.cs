/*
 * A frame that turns red while IsSelected is true and is black otherwise, so a bound flag can show
 * selection.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Prinozo.POS.Salon.Controls
{
    public class SelectableFrame : Frame
    {
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(
                nameof(IsSelected),
                typeof(bool),
                typeof(SelectableFrame),
                false,
                propertyChanged: OnIsSelectedChanged);

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        private static void OnIsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SelectableFrame frame)
            {
                // The color is reapplied on each change of the property, and the constructor sets
                // black to match the false default.
                frame.BackgroundColor = (bool)newValue ? Colors.Red : Colors.Black;
            }
        }

        public SelectableFrame()
        {
            BackgroundColor = Colors.Black;
        }
    }
}
