/*
 * Xamarin.Forms page without code logic; InitializeComponent builds its whole view from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    public partial class PurchasePage : ContentPage
    {
        public PurchasePage()
        {
            InitializeComponent();
        }
    }
}
