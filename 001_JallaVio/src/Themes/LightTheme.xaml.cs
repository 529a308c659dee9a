/*
 * Theme resource dictionary whose entries are loaded from its XAML by InitializeComponent.
 */
using Xamarin.Forms;

namespace JallaVio.Themes
{
	public partial class LightTheme : ResourceDictionary
	{
		public LightTheme ()
		{
			InitializeComponent ();
		}
	}
}
