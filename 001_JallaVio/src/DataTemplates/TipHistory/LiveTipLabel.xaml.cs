using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio.DataTemplates.TipHistory
{
	/// <summary>
	/// The tip minute and the goal minute of a history row, on the side of the tipped team; the
	/// texts come from the row's GameItem.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LiveTipLabel : ContentView
	{
		public LiveTipLabel()
		{
			InitializeComponent();
		}
	}
}
