// Stands in for Xamarin.Forms.Platform.Android (Forms.Init/Context, FormsAppCompatActivity, LabelRenderer): runs
// Xamarin.Forms headless on this machine, with the text screen (Screen.cs) in place of Android's renderers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Android.Content.Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            // The app's own files folder, which a phone always has: Personal names it.
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
            Platform.Android.Screen.WatchRequests();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Both are only stored and nothing in this stub reads them, whereas the real activity
        /// inflates these layouts for its tabs and toolbar.
        /// </summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        /// <summary>Shows the application's pages on the text screen.</summary>
        protected void LoadApplication(Application application) => Screen.Attach(this, application);

        /// <summary>The back key: the top modal page or the main page handles it (pops a page); on the root the app ends.</summary>
        public override void OnBackPressed()
        {
            var main = Application.Current?.MainPage;
            var top = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            if (top != null && top.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class LabelRenderer
    {
        public Label Element { get; private set; }
        public global::Android.Widget.TextView Control { get; } = new global::Android.Widget.TextView();
        /// <summary>
        /// Only raises OnElementChanged; unlike the real renderer, nothing copies the label's text
        /// or colour to Control.
        /// </summary>
        public void SetElement(Label label) { var old = Element; Element = label; OnElementChanged(new ElementChangedEventArgs<Label>(old, label)); }
        protected virtual void OnElementChanged(ElementChangedEventArgs<Label> e) { }
    }

    public class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Gives an empty dictionary, so the device styles that the real Android provider fills in
        /// are absent here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Xamarin.Forms' platform services on the main looper (one UI thread).</summary>
    public class AndroidPlatformServices : IPlatformServices
    {
        static Looper Main => Looper.MainLooper;
        public bool IsInvokeRequired => !Main.IsCurrentThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here, whereas Android reports the phone's current light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => Main.Post(_ => action(), null);
        public Ticker CreateTicker() => new LooperTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// Every name gives Color.Default here; the real service looks the name up among Android's
        /// colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            var response = await client.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }
        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();
        public void OpenUriAction(Uri uri) => Forms.Context.StartActivity(new global::Android.Content.Intent("android.intent.action.VIEW", global::Android.Net.Uri.Parse(uri.ToString())));
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Main.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }
        public void QuitApplication() => (Forms.Context as global::Android.App.Activity)?.Finish();
        /// <summary>
        /// Every view measures 100 by 40 here instead of being measured by its native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12,
            _ => 14,
        };
    }

    /// <summary>The app's isolated store (image cache), as the Android platform gives it.</summary>
    class IsolatedStorage : IIsolatedStorageFile
    {
        readonly System.IO.IsolatedStorage.IsolatedStorageFile f = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
        public Task CreateDirectoryAsync(string path) { f.CreateDirectory(path); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(f.DirectoryExists(path));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(f.FileExists(path));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(f.GetLastWriteTime(path));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(f.OpenFile(path, mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(f.OpenFile(path, mode, access, share));
    }

    /// <summary>Animation ticks (about 60 a second) on the main looper.</summary>
    class LooperTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() => timer = new Timer(_ => Looper.MainLooper.Post(__ => SendSignals(), null), null, 16, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }
}
