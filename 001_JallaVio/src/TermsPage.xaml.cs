/*
 * Code-behind of the terms page; its content comes from the XAML.
 */
using Xamarin.Forms;

namespace JallaVio
{
    public partial class TermsPage : ContentPage
    {
        public TermsPage()
        {
            InitializeComponent();
        }
    }
}
