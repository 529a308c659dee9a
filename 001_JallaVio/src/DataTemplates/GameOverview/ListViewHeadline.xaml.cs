/*
 * Code-behind for a list cell whose layout comes from compiled XAML, built by its constructor.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio.DataTemplates.GameOverview
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListViewHeadline : ViewCell
	{
		public ListViewHeadline()
		{
			// Loads the XAML-defined child views into this cell.
			InitializeComponent();
		}
	}
}
