/*
 * Shows a ten-page introduction in a carousel, with a row of indicator views and skip, next and
 * done buttons. The constructor looks up nine image values through TranslationTables, choosing the
 * light or dark keys from AppService.SelectedThemeString, and builds ten _Model items that share
 * those images but differ in which single Show flag is true, so bindings on the flags can tell the
 * pages apart. OnPositionChanged stores the carousel's position in CurrentPosition, swaps the
 * buttons on the last page and recolours the indicators. OnButtonClicked then reads
 * CurrentPosition to scroll one page on, so it depends on OnPositionChanged having run first.
 */
using JallaVio.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    public partial class InfoPage : ContentPage
    {
        /// <summary>
        /// Private auto-property that backs CurrentPosition; it starts at 0, matching the
        /// carousel's first page before any position event arrives.
        /// </summary>
        int currentPosition { get; set; }
        /// <summary>
        /// Last carousel position reported to OnPositionChanged, in the range 0 to 9 for the ten
        /// items. It raises no change notification, so nothing can bind to it; OnButtonClicked
        /// reads it directly.
        /// </summary>
        public int CurrentPosition
        {
            get { return currentPosition; }
            set { currentPosition = value; }
        }

        /// <summary>
        /// Per-page data item for the carousel. Show1 to Show10 act as a one-hot selector: the
        /// constructor gives each instance exactly one true flag, matching its position plus one.
        /// Page2Image to Page10Image hold the theme-dependent image values and are identical in
        /// every instance; there is no image property for page 1. Every setter raises
        /// PropertyChanged with the property's name, even when the new value equals the old one.
        /// </summary>
        public class _Model : INotifyPropertyChanged
        {
            /// <summary>
            /// Private auto-property used as the backing store for Show1; assigning it directly
            /// skips the PropertyChanged event, so a bound view would not refresh.
            /// </summary>
            bool show1 { get; set; }
            /// <summary>
            /// True only on the first item (position 0) as built by the constructor.
            /// </summary>
            public bool Show1
            {
                get
                {
                    return show1;
                }

                set
                {
                    show1 = value;
                    // The name string must match the property name exactly, or a bound view
                    // listening for "Show1" will not refresh; the same holds for every setter
                    // below.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show1"));
                }
            }

            bool show2 { get; set; }
            /// <summary>
            /// True only on the item at position 1; Show3 to Show10 follow the same pattern, each
            /// true only at its own number minus one.
            /// </summary>
            public bool Show2
            {
                get
                {
                    return show2;
                }

                set
                {
                    show2 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show2"));
                }
            }

            bool show3 { get; set; }
            public bool Show3
            {
                get
                {
                    return show3;
                }

                set
                {
                    show3 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show3"));
                }
            }

            /// <summary>
            /// Backing stores show2 to show10 work like show1: setting them bypasses the event
            /// raised by the public setters.
            /// </summary>
            bool show4 { get; set; }

            public bool Show4
            {
                get
                {
                    return show4;
                }

                set
                {
                    show4 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show4"));
                }
            }

            bool show5 { get; set; }
            public bool Show5
            {
                get
                {
                    return show5;
                }

                set
                {
                    show5 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show5"));
                }
            }

            bool show6 { get; set; }
            public bool Show6
            {
                get
                {
                    return show6;
                }

                set
                {
                    show6 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show6"));
                }
            }

            bool show7 { get; set; }
            public bool Show7
            {
                get
                {
                    return show7;
                }

                set
                {
                    show7 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show7"));
                }
            }

            bool show8 { get; set; }
            public bool Show8
            {
                get
                {
                    return show8;
                }

                set
                {
                    show8 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show8"));
                }
            }

            bool show9 { get; set; }
            public bool Show9
            {
                get
                {
                    return show9;
                }

                set
                {
                    show9 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show9"));
                }
            }

            bool show10 { get; set; }
            public bool Show10
            {
                get
                {
                    return show10;
                }

                set
                {
                    show10 = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show10"));
                }
            }

            /// <summary>
            /// Null until something subscribes, which is why every setter invokes it through the
            /// null-conditional operator. During the object initializers in the constructor no
            /// handler can be attached yet, so those assignments raise nothing.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Plain field rather than an auto-property, unlike the Show backing stores; the page
            /// image setters below follow the same notify-on-set pattern as the flags.
            /// </summary>
            string page2Image;
            /// <summary>
            /// Holds the value returned by TranslationTables.Translate for the page 2 image key of
            /// the active theme; the constructor assigns the same value to every item.
            /// </summary>
            public string Page2Image
            {
                get
                {
                    return page2Image;
                }

                set
                {
                    page2Image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Page2Image"));
                }
            }

            string page3Image;
            public string Page3Image
            {
                get
                {
                    return page3Image;
                }

                set
                {
                    page3Image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Page3Image"));
                }
            }

            string page4Image;
            public string Page4Image
            {
                get
                {
                    return page4Image;
                }

                set
                {
                    page4Image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Page4Image"));
                }
            }

            string page5Image;
            public string Page5Image
            {
                get
                {
                    return page5Image;
                }

                set
                {
                    page5Image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Page5Image"));
                }
            }

            string page6Image;
            public string Page6Image
            {
                get
                {
                    return page6Image;
                }

                set
                {
                    page6Image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Page6Image"));
                }
            }

            string page7Image;
            public string Page7Image
            {
                get
                {
                    return page7Image;
                }

                set
                {
                    page7Image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Page7Image"));
                }
            }

            string page8Image;
            public string Page8Image
            {
                get
                {
                    return page8Image;
                }

                set
                {
                    page8Image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Page8Image"));
                }
            }

            string page9Image;
            public string Page9Image
            {
                get
                {
                    return page9Image;
                }

                set
                {
                    page9Image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Page9Image"));
                }
            }

            string page10Image;
            /// <summary>
            /// Last of the nine image properties; page 10 at position 9 reads it.
            /// </summary>
            public string Page10Image
            {
                get
                {
                    return page10Image;
                }

                set
                {
                    page10Image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Page10Image"));
                }
            }
        }

        /// <summary>
        /// The ten items in page order; an item's index in this collection is its carousel
        /// position, which OnPositionChanged maps to the indicator views. The field is readonly,
        /// but the collection itself can still change, and an ObservableCollection reports added or
        /// removed items to the carousel.
        /// </summary>
        readonly ObservableCollection<_Model> models =
            new ObservableCollection<_Model>();

        /// <summary>
        /// Builds the page in a fixed order: the XAML elements first, then the image values, then
        /// the ten items, and only then the carousel binding.
        /// </summary>
        public InfoPage()
        {
            // Must run before any named element such as carouselView is touched; those fields are
            // set by this call.
            InitializeComponent();

            // Hides the navigation bar when this page is shown inside a NavigationPage, leaving
            // the skip, next and done buttons as the page's controls.
            NavigationPage.SetHasNavigationBar(this, false);

            // Dark-theme keys are looked up first as the default; they stay in use for any theme
            // string other than "Light", including null.
            var Page2Image = TranslationTables.Translate("InfoSite2ImageDark");
            var Page3Image = TranslationTables.Translate("InfoSite3ImageDark");
            var Page4Image = TranslationTables.Translate("InfoSite4ImageDark");
            var Page5Image = TranslationTables.Translate("InfoSite5ImageDark");
            var Page6Image = TranslationTables.Translate("InfoSite6ImageDark");
            var Page7Image = TranslationTables.Translate("InfoSite7ImageDark");
            var Page8Image = TranslationTables.Translate("InfoSite8ImageDark");
            var Page9Image = TranslationTables.Translate("InfoSite9ImageDark");
            var Page10Image = TranslationTables.Translate("InfoSite10ImageDark");

            // The theme is read once here, so a theme change after construction does not update
            // the images already stored in the items. The comparison is ordinal and
            // case-sensitive: "light" keeps the dark set.
            if (AppService.SelectedThemeString == "Light")
            {
                // Overwrites all nine values with the light-theme keys, so no item mixes the two
                // sets.
                Page2Image = TranslationTables.Translate("InfoSite2ImageLight");
                Page3Image = TranslationTables.Translate("InfoSite3ImageLight");
                Page4Image = TranslationTables.Translate("InfoSite4ImageLight");
                Page5Image = TranslationTables.Translate("InfoSite5ImageLight");
                Page6Image = TranslationTables.Translate("InfoSite6ImageLight");
                Page7Image = TranslationTables.Translate("InfoSite7ImageLight");
                Page8Image = TranslationTables.Translate("InfoSite8ImageLight");
                Page9Image = TranslationTables.Translate("InfoSite9ImageLight");
                Page10Image = TranslationTables.Translate("InfoSite10ImageLight");
            }

            // Position 0: Show1 true and every other flag false. Each of the ten items below gets
            // all nine image values, so any page can use any image.
            models.Add(new _Model
            {
                Show1 = true,
                Show2 = false,
                Show3 = false,
                Show4 = false,
                Show5 = false,
                Show6 = false,
                Show7 = false,
                Show8 = false,
                Show9 = false,
                Show10 = false,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            // Position 1: only Show2 is true.
            models.Add(new _Model
            {
                Show1 = false,
                Show2 = true,
                Show3 = false,
                Show4 = false,
                Show5 = false,
                Show6 = false,
                Show7 = false,
                Show8 = false,
                Show9 = false,
                Show10 = false,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            // Position 2: only Show3 is true; items 4 to 10 continue the pattern, item n at
            // position n minus 1 with only Shown true.
            models.Add(new _Model
            {
                Show1 = false,
                Show2 = false,
                Show3 = true,
                Show4 = false,
                Show5 = false,
                Show6 = false,
                Show7 = false,
                Show8 = false,
                Show9 = false,
                Show10 = false,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            models.Add(new _Model
            {
                Show1 = false,
                Show2 = false,
                Show3 = false,
                Show4 = true,
                Show5 = false,
                Show6 = false,
                Show7 = false,
                Show8 = false,
                Show9 = false,
                Show10 = false,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            models.Add(new _Model
            {
                Show1 = false,
                Show2 = false,
                Show3 = false,
                Show4 = false,
                Show5 = true,
                Show6 = false,
                Show7 = false,
                Show8 = false,
                Show9 = false,
                Show10 = false,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            models.Add(new _Model
            {
                Show1 = false,
                Show2 = false,
                Show3 = false,
                Show4 = false,
                Show5 = false,
                Show6 = true,
                Show7 = false,
                Show8 = false,
                Show9 = false,
                Show10 = false,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            models.Add(new _Model
            {
                Show1 = false,
                Show2 = false,
                Show3 = false,
                Show4 = false,
                Show5 = false,
                Show6 = false,
                Show7 = true,
                Show8 = false,
                Show9 = false,
                Show10 = false,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            models.Add(new _Model
            {
                Show1 = false,
                Show2 = false,
                Show3 = false,
                Show4 = false,
                Show5 = false,
                Show6 = false,
                Show7 = false,
                Show8 = true,
                Show9 = false,
                Show10 = false,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            models.Add(new _Model
            {
                Show1 = false,
                Show2 = false,
                Show3 = false,
                Show4 = false,
                Show5 = false,
                Show6 = false,
                Show7 = false,
                Show8 = false,
                Show9 = true,
                Show10 = false,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            // Position 9, the last item: only Show10 is true. This is the position at which
            // OnPositionChanged shows the done button.
            models.Add(new _Model
            {
                Show1 = false,
                Show2 = false,
                Show3 = false,
                Show4 = false,
                Show5 = false,
                Show6 = false,
                Show7 = false,
                Show8 = false,
                Show9 = false,
                Show10 = true,
                Page2Image = Page2Image,
                Page3Image = Page3Image,
                Page4Image = Page4Image,
                Page5Image = Page5Image,
                Page6Image = Page6Image,
                Page7Image = Page7Image,
                Page8Image = Page8Image,
                Page9Image = Page9Image,
                Page10Image = Page10Image
            });

            // Bind carousel view to data.
            carouselView.ItemsSource = models;
        }

        void OnButtonClicked(object sender, EventArgs e)
        {
            // The carousel has ten items, positions 0 to 9. CurrentPosition holds the position
            // last reported by OnPositionChanged, so this scrolls one page ahead. For example, on page
            // 4 (position 3) the carousel scrolls to position 4. The done button replaces this
            // button at position 9, so under normal use the target never goes past 9.
            carouselView.ScrollTo(CurrentPosition + 1);
        }

        /// <summary>
        /// Handler with an empty body; the current-item event triggers no action, and position
        /// tracking is done in OnPositionChanged.
        /// </summary>
        void OnCurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on each carousel position change, whether from a swipe or from ScrollTo in
        /// OnButtonClicked. It records the new position, then updates buttons and indicators so
        /// exactly one indicator shows as active for positions 0 to 9.
        /// </summary>
        void OnPositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Hex colours for the dark theme; Color.FromHex parses them below.
            var Active = "#33FF00";
            var NonActive = "#DEDEDE";

            // Read on every call, unlike the constructor, so the indicator colours follow the
            // current theme string. Only the active colour differs between themes; the inactive
            // grey is the same in both.
            if (AppService.SelectedThemeString == "Light")
            {
                Active = "#2ECC71";
                NonActive = "#DEDEDE";
            }

            // Stored before anything else, because the button logic and the switch both read it,
            // and OnButtonClicked relies on it to compute the next position.
            CurrentPosition = e.CurrentPosition;

            // Position 9 is the tenth and last item. For example, arriving at position 9 hides
            // skip and next and shows done; stepping back to 8 restores skip and next and hides
            // done again.
            if (CurrentPosition == 9)
            {
                skipButton.IsVisible = false;
                nextButton.IsVisible = false;
                doneButton.IsVisible = true;
            }
            else
            {
                skipButton.IsVisible = true;
                nextButton.IsVisible = true;
                doneButton.IsVisible = false;
            }

            // Every indicator is reset to inactive first; without this, the indicator of the
            // previous page would stay highlighted after a move, since the switch only ever sets
            // one view.
            activeView1.BackgroundColor = Color.FromHex(NonActive);
            activeView2.BackgroundColor = Color.FromHex(NonActive);
            activeView3.BackgroundColor = Color.FromHex(NonActive);
            activeView4.BackgroundColor = Color.FromHex(NonActive);
            activeView5.BackgroundColor = Color.FromHex(NonActive);
            activeView6.BackgroundColor = Color.FromHex(NonActive);
            activeView7.BackgroundColor = Color.FromHex(NonActive);
            activeView8.BackgroundColor = Color.FromHex(NonActive);
            activeView9.BackgroundColor = Color.FromHex(NonActive);
            activeView10.BackgroundColor = Color.FromHex(NonActive);

            // Maps position p to activeView(p+1). For example, position 3 colours activeView4 with
            // the active colour, and the nine others keep the inactive grey set above. A position
            // outside 0 to 9 matches no case, so every indicator would stay inactive.
            switch (CurrentPosition)
            {
                case 0:
                    activeView1.BackgroundColor = Color.FromHex(Active);
                    break;

                case 1:
                    activeView2.BackgroundColor = Color.FromHex(Active);
                    break;

                case 2:
                    activeView3.BackgroundColor = Color.FromHex(Active);
                    break;

                case 3:
                    activeView4.BackgroundColor = Color.FromHex(Active);
                    break;

                case 4:
                    activeView5.BackgroundColor = Color.FromHex(Active);
                    break;

                case 5:
                    activeView6.BackgroundColor = Color.FromHex(Active);
                    break;

                case 6:
                    activeView7.BackgroundColor = Color.FromHex(Active);
                    break;

                case 7:
                    activeView8.BackgroundColor = Color.FromHex(Active);
                    break;

                case 8:
                    activeView9.BackgroundColor = Color.FromHex(Active);
                    break;

                // Last indicator; reached together with the done-button state set above.
                case 9:
                    activeView10.BackgroundColor = Color.FromHex(Active);
                    break;
            }
        }
    }
}
