/*
 * Xamarin.Forms page whose content is defined entirely in its XAML, which is compiled ahead of
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CancleSubscriptionPage : ContentPage
    {
        public CancleSubscriptionPage()
        {
            // Builds the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }
    }
}
