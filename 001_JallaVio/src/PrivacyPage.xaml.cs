/*
 * Xamarin.Forms page with no logic of its own; its XAML defines all content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    public partial class PrivacyPage : ContentPage
    {
        public PrivacyPage()
        {
            InitializeComponent();
        }
    }
}
