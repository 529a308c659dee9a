/*
 * Replaces the Android renderer for every Xamarin.Forms Button. A disabled button shows gray text
 * on a dark gray background, and an enabled one uses the element's own TextColor and
 * BackgroundColor. The colors are applied once the native control exists and again each time
 * IsEnabled changes.
 */
using Android.Content;
using JallaVio.Droid.CustomRenderer;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Button = Xamarin.Forms.Button;

[assembly: ExportRenderer(typeof(Button), typeof(CustomButtonRenderer))]

namespace JallaVio.Droid.CustomRenderer
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> args)
        {
            base.OnElementChanged(args);

            // Control stays null until the base call has built the native button, and SetColors
            // would throw on it before then.
            if (Control != null)
                SetColors();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(sender, args);

            // Changes to any other property leave these colors as they are.
            if (args.PropertyName == "IsEnabled")
                SetColors();
        }

        void SetColors()
        {
            // Control.Enabled is the native control
            // Element.IsEnabled is the Xamarin.Forms control
            Control.SetTextColor(Element.IsEnabled ? Element.TextColor.ToAndroid() : Color.Gray.ToAndroid());

            Control.SetBackgroundColor(Element.IsEnabled ? Element.BackgroundColor.ToAndroid() : Color.DarkGray.ToAndroid());
        }
    }
}
