/*
 * Code-behind for a game list cell that flips between a default, a delta and a per-minute
 * statistics grid, toggles a favourite icon and passes each tap on to commands on the bound
 * GameItem's Base. The cell keeps which grid is showing in the Text of hidden labels
 * (DeltaStatsActive, MinStatsActive, DetailPageActive) rather than in fields. Stat taps work only
 * for Premium purchase state; in any other state the tap opens the purchase page command instead.
 * The handlers behave in two ways, depending on whether DetailPageActive reads "Detail".
 */
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

using Xamarin.Forms;
using JallaVio.Services;
using Microcharts.Forms;
using System.Collections.Generic;
using Microcharts;
using JallaVio.Model.REST;
using SkiaSharp;

namespace JallaVio.DataTemplates.GameOverview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeGameViewCell : ViewCell
    {
        /// <summary>
        /// Per-cell favourite state; only IsFavoritViewModel reads and flips it.
        /// </summary>
        bool FavActive = false;
        int colorIndex = 0;
        /// <summary>
        /// Each palette holds twelve hex colours. Apart from colors79, which repeats one colour,
        /// each list runs toward a peak in the middle and back down again.
        /// </summary>
        List<string> colors100 = new List<string>
         { "#d3ff99", "#c8ff80", "#bdff66", "#b2ff4d", "#a7ff33", "#9cff1a", "#8FFF00", "#9cff1a", "#a7ff33", "#b2ff4d", "#bdff66", "#c8ff80" };
        List<string> colors = new List<string>
            { "#b2ff4d", "#a7ff33", "#a7ff33", "#9cff1a", "#9cff1a", "#8FFF00", "#8FFF00", "#9cff1a", "#9cff1a", "#a7ff33", "#a7ff33", "#b2ff4d" };
        List<string> colors100Light = new List<string>
            { "#97c0a9", "#8ac5a3", "#7cc49a", "#6bc591", "#5ac889", "#42ca7c", "#2ecc71", "#42ca7c", "#5ac889", "#6bc591", "#7cc49a", "#8ac5a3" };
        List<string> colorsLight = new List<string>
            { "#6bc591", "#5ac889", "#5ac889", "#42ca7c", "#42ca7c", "#2ecc71", "#2ecc71", "#42ca7c", "#42ca7c", "#5ac889", "#5ac889", "#6bc591" };
        List<string> colors54 = new List<string> { "#feb556", "#fda83a", "#fda83a", "#ff9b19", "#ff9b19", "#ff9000", "#ff9000", "#ff9b19", "#ff9b19", "#fda83a", "#fda83a", "#feb556" };
        List<string> colors79 = new List<string> { "#E74C3C", "#E74C3C", "#E74C3C", "#E74C3C", "#E74C3C", "#E74C3C", "#E74C3C", "#E74C3C", "#E74C3C", "#E74C3C", "#E74C3C", "#E74C3C" };
        private double maxWidth = 0;
        private System.Random rnd = new System.Random();
        int minWaitBallAni = 400;
        int maxWaitBallAni = 800;
        int minWaitAni = 700;
        int maxWaitAni = 1500;

        /// <summary>
        /// In detail mode this handler switches Delta on or off and writes the label flags and icon
        /// visibility itself. Outside detail mode it only picks the grids from the current flags
        /// and leaves the flags as they are. The sender must be an Image, or image is null and
        /// reading its BindingContext throws on the paths that use it.
        /// </summary>
        public async void DeltaStasClick(object sender, System.EventArgs e)
        {
             Image image = sender as Image;
            var activeGrid = DefaultStatsGrid;
            var inactiveGrid = DeltaStatsGrid;
            if (AppService.PurchaseSate == AppService.PurchaseStates.Premium)
            {
                if (DetailPageActive.Text != "Detail")
                {
                    // Delta showing flips back to Default, and Min showing flips to Delta.
                    // Otherwise Default flips to Delta.
                    if (DeltaStatsActive.Text == "True")
                    {
                        activeGrid = DeltaStatsGrid;
                        inactiveGrid = DefaultStatsGrid;
                    }
                    else if (MinStatsActive.Text == "True")
                    {
                        activeGrid = MinStatsGrid;
                        inactiveGrid = DeltaStatsGrid;
                    }
                    else
                    {
                        activeGrid = DefaultStatsGrid;
                        inactiveGrid = DeltaStatsGrid;
                    }
                    // Two-stage flip. The incoming grid is preset to -270 and the outgoing grid
                    // turns to -90, which leaves it edge-on. The incoming grid then turns 90
                    // degrees, from -270 to -360, which looks face-on. It is reset to 0 at the
                    // same visual angle, so the next flip starts from a known angle.
                    inactiveGrid.RotationX = -270;
                    await activeGrid.RotateXTo(-90, 250);
                    inactiveGrid.IsVisible = false;
                    // Outside detail mode the command runs while the incoming grid is hidden,
                    // between the two halves of the flip, with IsDetailPage cleared.
                    var gameItem = image.BindingContext as GameItem;
                    if (gameItem != null)
                    {
                        gameItem.IsDetailPage = false;
                        gameItem.Base?.DeltaStatsCommand.Execute(gameItem);
                    }
                    inactiveGrid.IsVisible = true;
                    await inactiveGrid.RotateXTo(-360, 250);
                    inactiveGrid.RotationX = 0;
                }
                else
                {
                    // Each branch updates the label flags and icons here, in step with the grid
                    // chosen. For example, with Min showing, Delta becomes "True", Min becomes
                    // "False" and the statistic icon returns to its inactive image.
                    if (DeltaStatsActive.Text == "True")
                    {
                        activeGrid = DeltaStatsGrid;
                        inactiveGrid = DefaultStatsGrid;
                        DeltaBallIconInactive.IsVisible = true;
                        DeltaBallIconActive.IsVisible = false;
                        DeltaStatsActive.Text = "False";
                    }

                    else if (MinStatsActive.Text == "True")
                    {
                        activeGrid = MinStatsGrid;
                        inactiveGrid = DeltaStatsGrid;
                        DeltaBallIconInactive.IsVisible = false;
                        DeltaBallIconActive.IsVisible = true;
                        StatisticIcon.IsVisible = true;
                        StatisticActiveIcon.IsVisible = false;
                        DeltaStatsActive.Text = "True";
                        MinStatsActive.Text = "False";
                    }
                    else
                    {
                        activeGrid = DefaultStatsGrid;
                        inactiveGrid = DeltaStatsGrid;
                        DeltaBallIconInactive.IsVisible = false;
                        DeltaBallIconActive.IsVisible = true;
                        DeltaStatsActive.Text = "True";
                    }

                    inactiveGrid.RotationX = -270;
                    await activeGrid.RotateXTo(-90, 250);
                    inactiveGrid.IsVisible = false;
                    inactiveGrid.IsVisible = true;
                    await inactiveGrid.RotateXTo(-360, 250);
                    inactiveGrid.RotationX = 0;
                    // In detail mode the outgoing grid is hidden after the flip, and the command
                    // runs only after both animation stages finish.
                    activeGrid.IsVisible = false;
                    var gameItem = image.BindingContext as GameItem;
                    if (gameItem != null)
                    {
                        gameItem.IsDetailPage = true;
                        gameItem.Base?.DeltaStatsCommand.Execute(gameItem);
                    }
                }
            }
            else
            {
                // Non-Premium users get no flip; the tap is passed on as a purchase request.
                var gameItem = image.BindingContext as GameItem;
                if (gameItem != null)
                {
                    gameItem.Base?.PurchasePageCommand.Execute(gameItem);
                }
            }

        }

        /// <summary>
        /// Mirrors DeltaStasClick for the per-minute grid. Min showing flips back to Default, Delta
        /// showing flips to Min, and Default flips to Min.
        /// </summary>
        public async void MinStatsClick(object sender, System.EventArgs e)
        {
            Image image = sender as Image;
            var activeGrid = DefaultStatsGrid;
            var inactiveGrid = MinStatsGrid;
            if (AppService.PurchaseSate == AppService.PurchaseStates.Premium)
            {
                if (DetailPageActive.Text != "Detail")
                {
                    if (DeltaStatsActive.Text == "True")
                    {
                        activeGrid = DeltaStatsGrid;
                        inactiveGrid = MinStatsGrid;
                    }
                    else if (MinStatsActive.Text == "True")
                    {
                        activeGrid = MinStatsGrid;
                        inactiveGrid = DefaultStatsGrid;
                    }
                    else
                    {
                        activeGrid = DefaultStatsGrid;
                        inactiveGrid = MinStatsGrid;
                    }
                    inactiveGrid.RotationX = -270;
                    await activeGrid.RotateXTo(-90, 250);
                    inactiveGrid.IsVisible = false;
                    var gameItem = image.BindingContext as GameItem;
                    if (gameItem != null)
                    {
                        // A full Min toggle clears the minute selection: IsChangeMin is false and
                        // MinStatsActiveMin is empty. MinChangeStatsClick sets both the other way.
                        gameItem.IsChangeMin = false;
                        gameItem.MinStatsActiveMin = "";
                        gameItem.Base?.MinuteStatsCommand.Execute(gameItem);
                    }
                    inactiveGrid.IsVisible = true;
                    await inactiveGrid.RotateXTo(-360, 250);
                    inactiveGrid.RotationX = 0;
                }
                else
                {
                    // Leaving Delta for Min must reset both icon pairs and both flags, so that
                    // only one stats mode reads "True" afterwards.
                    if (DeltaStatsActive.Text == "True")
                    {
                        activeGrid = DeltaStatsGrid;
                        inactiveGrid = MinStatsGrid;
                        DeltaBallIconInactive.IsVisible = true;
                        DeltaBallIconActive.IsVisible = false;
                        StatisticIcon.IsVisible = false;
                        StatisticActiveIcon.IsVisible = true;

                        DeltaStatsActive.Text = "False";
                        MinStatsActive.Text = "True";
                    }

                    else if (MinStatsActive.Text == "True")
                    {
                        activeGrid = MinStatsGrid;
                        inactiveGrid = DefaultStatsGrid;
                        StatisticIcon.IsVisible = true;
                        StatisticActiveIcon.IsVisible = false;
                        MinStatsActive.Text = "False";
                    }
                    else
                    {
                        activeGrid = DefaultStatsGrid;
                        inactiveGrid = MinStatsGrid;
                        StatisticIcon.IsVisible = false;
                        StatisticActiveIcon.IsVisible = true;
                        MinStatsActive.Text = "True";
                    }

                    inactiveGrid.RotationX = -270;
                    await activeGrid.RotateXTo(-90, 250);
                    inactiveGrid.IsVisible = false;
                    inactiveGrid.IsVisible = true;
                    await inactiveGrid.RotateXTo(-360, 250);
                    inactiveGrid.RotationX = 0;
                    var gameItem = image.BindingContext as GameItem;
                    if (gameItem != null)
                    {      
                        gameItem.IsDetailPage = true;
                        gameItem.IsChangeMin = false;
                        gameItem.MinStatsActiveMin = "";
                        gameItem.Base?.MinuteStatsCommand.Execute(gameItem);
                    }
                }
            }
            else
            {
                var gameItem = image.BindingContext as GameItem;
                if (gameItem != null)
                {
                    gameItem.Base?.PurchasePageCommand.Execute(gameItem);
                }
            }



        }

        /// <summary>
        /// Picks a specific minute. The Frame's first gesture recognizer must be a
        /// TapGestureRecognizer with a non-null CommandParameter, or the cast or ToString throws.
        /// That parameter's text becomes MinStatsActiveMin, with IsChangeMin set to true.
        /// </summary>
        public void MinChangeStatsClick(object sender, System.EventArgs e)
        {
            Frame frame = sender as Frame;
            TapGestureRecognizer recognizer = (TapGestureRecognizer)frame.GestureRecognizers[0];
            var gameItem = frame.BindingContext as GameItem;
            if (gameItem != null)
            {
                gameItem.IsChangeMin = true;
                gameItem.MinStatsActiveMin = recognizer.CommandParameter.ToString();
                gameItem.Base?.MinuteStatsCommand.Execute(gameItem);
            }

        }

        public void DetailPageClick(object sender, System.EventArgs e)
        {
            Grid grid = sender as Grid;
            // Tapping the cell opens the game only outside detail mode. Inside detail mode the tap
            // does nothing.
            if (DetailPageActive.Text != "Detail")
            {

                var gameItem = grid.BindingContext as GameItem;
                if (gameItem != null)
                {
                    gameItem.Base?.GameSelected.Execute(gameItem);
                }
            }

        }


        /// <summary>
        /// Swaps the favourite icon between active and inactive images. The file names depend on
        /// whether the theme string is "Light".
        /// </summary>
        public void IsFavoritViewModel(object sender, System.EventArgs e)
        {
            Image image = sender as Image;
            var imageReplaceActiveString = "FavoritSelected.png";
            var imageReplaceString = "FavoriteDark.png";
            bool addFav = false;
            if (AppService.SelectedThemeString == "Light")
            {
                imageReplaceActiveString = "FavoritSelectedLight.png";
                imageReplaceString = "FavoriteLight.png";
            }

            // addFav always ends up the opposite of the new FavActive. On the tap that turns the
            // icon active, addFav is false. On the tap that turns it back, addFav is true.
            if (FavActive == false)
            {
                FavActive = true;
                addFav = false;
            }
            else
            {
                FavActive = false;
                addFav = true;
            }

            if (FavActive == true)
            {
                image.Source = imageReplaceActiveString;
            }
            else
            {
                image.Source = imageReplaceString;
            }
            var gameItem = image.BindingContext as GameItem;
            if (gameItem != null)
            {
                // IsFavoritViewModel is set only on the tap that switches the icon back to
                // inactive; otherwise the item's flag keeps its current value. The context-menu
                // command runs on both taps.
                if (addFav == true)
                {
                    gameItem.IsFavoritViewModel = true;
                }
                gameItem.Base?.ContextMenuClickCommand.Execute(gameItem);
            }
        }


        /// <summary>
        /// Runs the same context-menu command as IsFavoritViewModel, but without touching
        /// FavActive, the icon or the item's IsFavoritViewModel flag.
        /// </summary>
        public void IsRmoveFavoritViewModel(object sender, System.EventArgs e)
        {
            Button button = sender as Button;
            System.Console.WriteLine($"image {button}");
            var gameItem = button.BindingContext as GameItem;
            if (gameItem != null)
            {
                gameItem.Base?.ContextMenuClickCommand.Execute(gameItem);
            }
        }

        /// <summary>
        /// InitializeComponent must come first, because it creates the named controls the following
        /// calls and handlers use.
        /// </summary>
        public HomeGameViewCell()
        {
            InitializeComponent();
            SetFavoriteIcon();
            BallAnimation();
            StartAnimation();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On iOS only, the ball label is shown only when the hidden flag label reads lowercase
            // "true" and the purchase state is Premium. Other platforms leave its visibility
            // untouched.
            if (Device.RuntimePlatform == "iOS")
            {
                if (LabelIsVisibleBallAnimation.Text == "true" && AppService.PurchaseSate == AppService.PurchaseStates.Premium)
                {
                    LabelBall.IsVisible = true;
                }
                else
                {
                    LabelBall.IsVisible = false;
                }
            }
            // The favourite icon is set again on every appearance, in addition to the call in the
            // constructor.
            SetFavoriteIcon();
            new ColorTypeConverter();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();        
        }


    }
}
