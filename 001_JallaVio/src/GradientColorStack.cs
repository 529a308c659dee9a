/*
 * Declares a StackLayout that carries two bindable colours, StartColor and EndColor, for a
 * horizontal gradient; the class itself draws nothing, so the colours only take effect where other
 * code reads these properties.
 */
using Xamarin.Forms;

namespace JallaVio
{
    public class GradientColorStack : StackLayout
    {
        /// <summary>
        /// Both properties default to Color.Default, which reading code can treat as "not set".
        /// </summary>
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(GradientColorStack), Color.Default);

        public static readonly BindableProperty EndColorProperty =
            BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(GradientColorStack), Color.Default);

        /// <summary>Colour at the left edge of the horizontal gradient.</summary>
        public Color StartColor
        {
            get => (Color)GetValue(StartColorProperty);
            set => SetValue(StartColorProperty, value);
        }

        /// <summary>Colour at the right edge.</summary>
        public Color EndColor
        {
            get => (Color)GetValue(EndColorProperty);
            set => SetValue(EndColorProperty, value);
        }

        public GradientColorStack()
        {
        }
    }
}
