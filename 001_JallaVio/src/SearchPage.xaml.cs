/*
 * Page whose controls are defined in compiled XAML; the constructor builds them, then hides the
 * navigation bar.
 */
namespace JallaVio {
    using global::System;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SearchPage : global::Xamarin.Forms.ContentPage {
        
        public SearchPage() {
            this.InitializeComponent();
            // This attached property only has an effect when the page is shown inside a
            // NavigationPage; elsewhere it is ignored.
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
        
        private void BackButton_Clicked(object sender, EventArgs e) {
        }
        
        private void MyListView_OnScrolling(object sender, ScrolledEventArgs e) {
        }
    }
}
