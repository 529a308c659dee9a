/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace JallaVio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubscriptionPage : global::Xamarin.Forms.ContentPage
	{
		public SubscriptionPage()
		{
			// Builds the controls declared in the page's XAML.
			InitializeComponent();
		}
	}
}
