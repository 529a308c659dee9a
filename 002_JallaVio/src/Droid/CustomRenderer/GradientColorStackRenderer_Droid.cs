/*
 * Paints a horizontal two-color gradient behind the children of a GradientColorStack on Android.
 * OnElementChanged copies StartColor and EndColor from the new element into this renderer's
 * properties. DispatchDraw reads those properties on every draw to fill the whole canvas, and only
 * then lets the base class draw the children on top. Errors while the colors are read are sent to
 * AnalyticsService on a background task.
 */
using Android.Content;
using Android.Graphics;
using JallaVio.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(JallaVio.GradientColorStack), typeof(JallaVio.Droid.CustomRenderer.GradientColorStackRenderer_Droid))]

namespace JallaVio.Droid.CustomRenderer
{
    public class GradientColorStackRenderer_Droid : VisualElementRenderer<StackLayout>
    {

        Xamarin.Forms.Color StartColor { get; set; }

        Xamarin.Forms.Color EndColor { get; set; }

        [Obsolete]
        public GradientColorStackRenderer_Droid(Context context)
        {
        }

        protected override void DispatchDraw(Canvas canvas)
        {

            // The gradient runs from x 0 to the view's width along y 0, so the colors change from
            // left to right only. Mirror reflects the gradient beyond those ends.
            LinearGradient gradient = new LinearGradient(0, 0, base.Width, 0, StartColor.ToAndroid(), EndColor.ToAndroid(), Shader.TileMode.Mirror);
            Paint paint = new Paint
            {
                Dither = true,
            };

            paint.SetShader(gradient);
            canvas.DrawPaint(paint);
            base.DispatchDraw(canvas);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<StackLayout> e)
        {
            base.OnElementChanged(e);

            // Colors are taken only on first attachment. A renderer moved from an old element, or
            // one left with no element, keeps its current values.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            try
            {
                // If the element is not a GradientColorStack, the cast gives null, and the
                // property read throws into the catch below.
                var view_GradientColorStack = e.NewElement as GradientColorStack;
                this.StartColor = view_GradientColorStack.StartColor;
                this.EndColor = view_GradientColorStack.EndColor;


            }
            catch (Exception ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
            }
        }




    }
}
