// Stand-in for Xamarin.Forms' Android platform, running headless on the stand-in's looper:
// platform services, timers, the animation ticker, Application.Properties in the app's personal
// folder, page lifecycle, alerts kept as open dialogs, and the renderers exported by the head.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool started;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Platform.Attach(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Application start is sent once, and this stub never sends Resume, while
            // Xamarin.Forms calls Application.OnResume when a paused activity comes back.
            if (!started && application != null)
            {
                started = true;
                application.SendStart();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            application?.SendSleep();
        }
    }

    /// <summary>A dialog shown by a page (alert, action sheet or prompt) until one of its buttons is chosen.</summary>
    public class PhoneDialog
    {
        readonly Action<string> choose;

        internal PhoneDialog(string title, string message, IEnumerable<string> buttons, Action<string> choose, string placeholder = null, string text = null)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).ToList();
            Placeholder = placeholder;
            Text = text;
            this.choose = choose;
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        /// <summary>Set for prompts: the entry's placeholder and typed text.</summary>
        public string Placeholder { get; }
        public string Text { get; set; }
        public bool IsPrompt => Placeholder != null;

        public void Choose(string button)
        {
            Platform.Dialogs.Remove(this);
            choose(button);
        }
    }

    public static class Platform
    {
        static readonly object subscriber = new();
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new();
        static List<Page> shown = new();

        /// <summary>The open dialogs, the newest last.</summary>
        public static List<PhoneDialog> Dialogs { get; } = new();

        /// <summary>The addresses the app asked the phone to open.</summary>
        public static List<string> Opened { get; } = new();

        internal static void SubscribeDialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
                Dialogs.Add(new PhoneDialog(args.Title, args.Message, new[] { args.Cancel, args.Accept }, b => args.SetResult(b == args.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
                Dialogs.Add(new PhoneDialog(args.Title, null, args.Buttons.Append(args.Destruction).Append(args.Cancel), args.SetResult)));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) =>
            {
                PhoneDialog dialog = null;
                dialog = new PhoneDialog(args.Title, args.Message, new[] { args.Cancel, args.Accept },
                    b => args.SetResult(b == args.Accept ? dialog.Text : null), args.Placeholder ?? "", args.InitialValue ?? "");
                Dialogs.Add(dialog);
            });
        }

        internal static void Attach(Application application)
        {
            // Like the phone, a new main page closes the modal pages of the old one.
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage))
                    return;
                while (application.MainPage?.Navigation.ModalStack.Count > 0)
                    application.MainPage.Navigation.PopModalAsync(false);
            };
            // Like the native carousel, a CarouselView moves to the item the app scrolls it to.
            application.DescendantAdded += (sender, e) =>
            {
                if (e.Element is CarouselView carousel)
                    carousel.ScrollToRequested += ScrollCarousel;
                if (e.Element is ScrollView scrollView)
                    scrollView.ScrollToRequested += Scroll;
            };
            application.DescendantRemoved += (sender, e) =>
            {
                if (e.Element is CarouselView carousel)
                    carousel.ScrollToRequested -= ScrollCarousel;
                if (e.Element is ScrollView scrollView)
                    scrollView.ScrollToRequested -= Scroll;
            };
            Looper.MainLooper.AfterWork += UpdatePages;
        }

        /// <summary>The elements the app scrolled to, the newest last.</summary>
        public static List<Element> ScrolledTo { get; } = new();

        /// <summary>Like the native scroll view, it scrolls to what the app asks and reports the end of the scroll.</summary>
        static void Scroll(object sender, ScrollToRequestedEventArgs e)
        {
            var scrollView = (ScrollView)sender;
            if (e.Mode == ScrollToMode.Element)
                ScrolledTo.Add((Element)e.Element);
            ((IScrollViewController)scrollView).SetScrolledPosition(e.ScrollX, e.ScrollY);
            ((IScrollViewController)scrollView).SendScrollFinished();
        }

        static void ScrollCarousel(object sender, ScrollToRequestEventArgs e)
        {
            var carousel = (CarouselView)sender;
            var items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            int position = e.Mode == ScrollToMode.Element ? items.IndexOf(e.Item) : e.Index;
            if (position < 0 || position >= items.Count)
                return;
            carousel.SetValueFromRenderer(CarouselView.PositionProperty, position);
            carousel.SetValueFromRenderer(CarouselView.CurrentItemProperty, items[position]);
        }

        /// <summary>The pages on screen: the top modal page or the main page, then the current page of each container.</summary>
        public static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page != null)
            {
                pages.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage ?? (page as FlyoutPage)?.Detail;
            }
            return pages;
        }

        /// <summary>Pages that left the screen disappear, pages that came onto it appear.</summary>
        static void UpdatePages()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return;
            main.IsPlatformEnabled = true;
            var visible = VisiblePages();
            foreach (var page in shown.Except(visible).Reverse().ToList())
                page.SendDisappearing();
            foreach (var page in visible)
                page.IsPlatformEnabled = true;
            shown = visible;
            foreach (var page in visible)
                page.SendAppearing();
        }

        /// <summary>The renderer the head exported for the element's type, created on first use.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            if (renderers.TryGetValue(element, out var renderer))
                return renderer;
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                return null;
            renderer = (IVisualElementRenderer)Activator.CreateInstance(type, Forms.Context);
            renderers.Add(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }

        internal static void Open(Uri uri)
        {
            Opened.Add(uri.ToString());
            Console.Error.WriteLine("[open] " + uri);
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly List<Timer> timers = new();

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        /// <summary>
        /// Always Light here, whereas Xamarin.Forms reports the system's dark or light setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(_ => action(), null);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AssemblyLoadContext.GetLoadContext(typeof(Forms).Assembly).Assemblies.ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// Any name gives Color.Default here, while Xamarin.Forms resolves the platform colour
        /// names it knows.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small or NamedSize.Caption => 12,
            NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Large => 20,
            NamedSize.Header => 18,
            NamedSize.Title => 22,
            _ => 14,
        };

        /// <summary>
        /// Every native view measures as at most 100 by 40 whatever its content (a constraint of
        /// 320 by 600 gives 100 by 40), whereas Xamarin.Forms measures the real Android view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws here, while Xamarin.Forms gives the app an isolated storage file.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Platform.Open(uri);

        public void QuitApplication() => AndroidSystem.Shutdown();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Looper.MainLooper.Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (timers) timers.Remove(timer);
            }, null), null, interval, Timeout.InfiniteTimeSpan);
            lock (timers) timers.Add(timer);
        }
    }

    class LooperTicker : Ticker
    {
        Timer timer;
        int queued;

        protected override void EnableTimer()
        {
            timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref queued, 1) == 0)
                    Looper.MainLooper.Post(__ => { queued = 0; SendSignals(); }, null);
            }, null, 0, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// A fixed screen of 1080 by 2340 pixels at scale 3, that is 360 by 780 units; a real
        /// device reports its own display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(360, 780);
        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, so styles such as Device.Styles.TitleStyle are not found, unlike
        /// Xamarin.Forms, which supplies them.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties, kept in the app's personal folder like on the phone.</summary>
    class PropertiesDeserializer : IDeserializer
    {
        static readonly object gate = new();

        static string FilePath => System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (gate)
            {
                // Stored as JSON, so an int saved in Properties comes back as a long and a nested
                // object as a JObject, while Xamarin.Forms keeps the types by using
                // DataContractSerializer.
                IDictionary<string, object> properties = File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, object>();
                return Task.FromResult(properties);
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (gate)
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
        void Draw(Canvas canvas);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : IVisualElementRenderer where TElement : VisualElement
    {
        [Obsolete("Use VisualElementRenderer(Context) instead.")]
        protected VisualElementRenderer() : this(Forms.Context)
        {
        }

        protected VisualElementRenderer(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }
        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        /// <summary>Width of the native view in pixels.</summary>
        public int Width => (int)Math.Round(Math.Max(Element?.Width ?? 0, 0) * Device.Info.ScalingFactor);

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        /// <summary>Draws the native view on the canvas.</summary>
        public void Draw(Canvas canvas) => DispatchDraw(canvas);
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : class
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new global::Android.Widget.Button(Context));
        }
    }

    public static class ColorExtensions
    {
        static int Channel(double value) => (int)Math.Round(Math.Clamp(value, 0, 1) * 255);

        public static global::Android.Graphics.Color ToAndroid(this Color color)
            => new global::Android.Graphics.Color(Channel(color.R), Channel(color.G), Channel(color.B), Channel(color.A));
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            IsInitialized = true;
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.Info = new Platform.Android.PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new Platform.Android.SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new Platform.Android.PropertiesDeserializer());
            Log.Listeners.Add(new DelegateLogListener((category, message) => Console.Error.WriteLine("[forms] " + category + ": " + message)));
            // Only ExportRenderer attributes are registered here; Xamarin.Forms also registers
            // exported cells, image source handlers and fonts.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            Platform.Android.Platform.SubscribeDialogs();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
