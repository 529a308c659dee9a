using Xamarin.Forms;

namespace JallaVio
{
    public class GradientColorStack : StackLayout
    {
        public GradientColorStack()
        {
        }
    }
}
