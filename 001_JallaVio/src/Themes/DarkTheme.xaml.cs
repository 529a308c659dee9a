/*
 * Code-behind for a XAML resource dictionary; the constructor loads its XAML-declared entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio.Themes
{
	public partial class DarkTheme : ResourceDictionary
	{
		public DarkTheme ()
		{
			// Without this call, the dictionary holds none of its XAML resources.
			InitializeComponent ();
		}
	}
}
