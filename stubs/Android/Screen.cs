// Stands in for Android's renderers: a text screen. After each change it prints the page the user would see, with
// its controls numbered, and the open alert or action sheet; it takes typed commands in place of touches (README).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Screen
    {
        public static Screen Current { get; private set; }
        public global::Android.App.Activity Activity { get; private set; }
        public Application App { get; private set; }
        /// <summary>Open alerts (AlertArguments) and action sheets (ActionSheetArguments), oldest first; the first is shown.</summary>
        public List<object> Dialogs { get; } = new List<object>();
        /// <summary>What the last Render numbered: item N is Shown[N-1].</summary>
        public List<object> Shown { get; } = new List<object>();
        readonly HashSet<VisualElement> focusable = new HashSet<VisualElement>();
        static int httpInFlight;
        static ActivityListener httpListener;

        public static void Attach(global::Android.App.Activity activity, Application app)
        {
            if (Current != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(Current, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Current, Page.ActionSheetSignalName);
            }
            var s = Current = new Screen { Activity = activity, App = app };
            // As Android's platform: it holds the modal pages, and a new main page starts without them.
            app.NavigationProxy.Inner = s.modals;
            app.PropertyChanged += (o, e) => { if (e.PropertyName == nameof(Application.MainPage)) s.modals.Stack.Clear(); };
            MessagingCenter.Subscribe<Page, AlertArguments>(s, Page.AlertSignalName, (p, a) => s.Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s, Page.ActionSheetSignalName, (p, a) => s.Dialogs.Add(a));
        }

        /// <summary>Counts web requests in flight (for Settle); Forms.Init starts it, before the app makes any.</summary>
        public static void WatchRequests()
        {
            if (httpListener != null) return;
            httpListener = new ActivityListener
            {
                ShouldListenTo = src => src.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
                ActivityStarted = a => { if (a.OperationName == "System.Net.Http.HttpRequestOut") Interlocked.Increment(ref httpInFlight); },
                ActivityStopped = a => { if (a.OperationName == "System.Net.Http.HttpRequestOut") Interlocked.Decrement(ref httpInFlight); },
            };
            ActivitySource.AddActivityListener(httpListener);
        }

        readonly Modals modals = new Modals();

        class Modals : INavigation
        {
            public readonly List<Page> Stack = new List<Page>();
            public IReadOnlyList<Page> ModalStack => Stack;
            public IReadOnlyList<Page> NavigationStack => new List<Page>();
            public Task PushModalAsync(Page page) => PushModalAsync(page, true);
            /// <summary>
            /// The animated flag is ignored and the page is listed at once; nothing is animated.
            /// </summary>
            public Task PushModalAsync(Page page, bool animated) { Stack.Add(page); return Task.CompletedTask; }
            public Task<Page> PopModalAsync() => PopModalAsync(true);
            public Task<Page> PopModalAsync(bool animated) { var p = Stack.Last(); Stack.Remove(p); return Task.FromResult(p); }
            static Exception NoStack() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            public Task PushAsync(Page page) => throw NoStack();
            public Task PushAsync(Page page, bool animated) => throw NoStack();
            public Task<Page> PopAsync() => throw NoStack();
            public Task<Page> PopAsync(bool animated) => throw NoStack();
            public Task PopToRootAsync() => throw NoStack();
            public Task PopToRootAsync(bool animated) => throw NoStack();
            public void InsertPageBefore(Page page, Page before) => throw NoStack();
            public void RemovePage(Page page) => throw NoStack();
        }

        // ---- which page shows ----
        /// <summary>The top of the screen: the last modal page, else the main page.</summary>
        public Page Top { get { var m = App.MainPage; return m?.Navigation.ModalStack.LastOrDefault() ?? m; } }
        /// <summary>The page the user sees (through side menu, navigation and tab containers).</summary>
        public Page Page => Leaf(Top, null);

        static Page Leaf(Page p, Action<Page> visit)
        {
            visit?.Invoke(p);
            // With the menu open only the flyout is listed; a phone draws the menu over the detail
            // page, part of which stays visible.
            if (p is FlyoutPage f && (f.IsPresented ? f.Flyout : f.Detail) is Page inner) return Leaf(inner, visit);
            if (p is IPageContainer<Page> c && c.CurrentPage != null) return Leaf(c.CurrentPage, visit);
            return p;
        }

        // ---- drawing ----
        public string Render()
        {
            Shown.Clear();
            var sb = new StringBuilder();
            bool canGoBack = false;
            var page = Leaf(Top, p => { p.IsPlatformEnabled = true; canGoBack |= p is NavigationPage n && n.Navigation.NavigationStack.Count > 1; });
            sb.AppendLine("==== " + (canGoBack ? "< " : "") + (page?.Title ?? "") + " ====");
            // Every toolbar item is listed here, primary or secondary, whereas a phone puts
            // secondary items in the overflow menu.
            foreach (var t in page?.ToolbarItems ?? Enumerable.Empty<ToolbarItem>())
                Line(sb, 0, t, "Toolbar: " + (t.Text ?? t.IconImageSource?.ToString()));
            if (page is ContentPage cp) Walk(sb, cp.Content, 0);
            var d = Dialogs.FirstOrDefault();
            if (d != null) sb.AppendLine("---- " + DialogText(d) + " ----");
            return sb.ToString();
        }

        int Line(StringBuilder sb, int depth, object o, string text)
        {
            Shown.Add(o);
            sb.Append(new string(' ', depth * 2)).Append(Shown.Count.ToString().PadLeft(3)).Append(". ").AppendLine(text);
            return Shown.Count;
        }

        void Walk(StringBuilder sb, Element e, int depth)
        {
            if (e == null || e is VisualElement ve && !ve.IsVisible) return;
            // Any element drawn here accepts a focus request, since Result is set to true whatever
            // its kind; a phone focuses only views whose native control can take focus.
            if (e is VisualElement v && focusable.Add(v)) v.FocusChangeRequested += (s, a) => { if (a.Focus) SetFocus(v); else if (v.IsFocused) Focus(v, false); a.Result = true; };
            string tap = e is View gv && gv.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? " (tap)" : "";
            string focus = e is VisualElement fe && fe.IsFocused ? " (focused)" : "";
            switch (e)
            {
                case Label l:
                    // An icon font's glyphs (private-use characters) draw as pictures: shown as #, alone only if tappable.
                    var text = l.Text ?? l.FormattedText?.ToString() ?? "";
                    if (Regex.Replace(text, "[\uE000-\uF8FF\\s]", "") != "" || tap != "") Line(sb, depth, l, "Label" + tap + ": " + Regex.Replace(text, "[\uE000-\uF8FF]", "#"));
                    return;
                case Entry en: Line(sb, depth, en, "Entry [" + en.Placeholder + "]" + focus + ": " + (en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : en.Text)); return;
                case Editor ed: Line(sb, depth, ed, "Editor [" + ed.Placeholder + "]" + focus + ": " + ed.Text); return;
                case Button b: Line(sb, depth, b, "Button: " + b.Text + (b.IsEnabled ? "" : " (disabled)")); return;
                case Picker pk:
                    Line(sb, depth, pk, "Picker [" + pk.Title + "]" + (pk.IsFocused ? " (open)" : "") + ": " + (pk.SelectedIndex >= 0 && pk.SelectedIndex < pk.Items.Count ? pk.Items[pk.SelectedIndex] : "")
                        + "   items: " + string.Join("  ", pk.Items.Select((x, i) => (i + 1) + ") " + x)));
                    return;
                case DatePicker dp: Line(sb, depth, dp, "DatePicker: " + dp.Date.ToString("yyyy-MM-dd")); return;
                case TimePicker tp: Line(sb, depth, tp, "TimePicker: " + tp.Time.ToString(@"hh\:mm")); return;
                case Switch sw: Line(sb, depth, sw, "Switch: " + (sw.IsToggled ? "on" : "off")); return;
                case Slider sl: Line(sb, depth, sl, "Slider: " + sl.Value); return;
                // Images are not drawn: only a tappable one is listed, by its source, whereas a
                // phone shows every visible image.
                case Image im: if (tap != "") Line(sb, depth, im, "Image (tap): " + im.Source); return;
                case ActivityIndicator ai: if (ai.IsRunning) Line(sb, depth, ai, "(loading...)"); return;
                // Only a URL source is shown, as text; an HTML source shows empty, and no page is
                // loaded, unlike Android's WebView.
                case WebView wv: Line(sb, depth, wv, "WebView: " + (wv.Source as UrlWebViewSource)?.Url); return;
                case ListView lv:
                    var rows = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                    Line(sb, depth, lv, "List (" + rows.Count + " rows; item " + (Shown.Count + 1) + " <row>)");
                    // Every row is listed, not just those that fit the screen, since there is no
                    // scrolling here; Android creates cells only for visible rows.
                    for (int i = 0; i < rows.Count; i++)
                    {
                        sb.Append(new string(' ', depth * 2 + 5)).AppendLine("row " + (i + 1) + (ReferenceEquals(lv.SelectedItem, rows[i].BindingContext) && lv.SelectedItem != null ? " (selected)" : "") + ":");
                        Cell(sb, rows[i], depth + 3);
                    }
                    return;
            }
            if (tap != "") Line(sb, depth, e, e.GetType().Name + " (tap)");
            if (e is ILayoutController lc)
                foreach (var child in lc.Children) Walk(sb, child, depth);
        }

        void Cell(StringBuilder sb, Cell c, int depth)
        {
            if (c is ViewCell vc) Walk(sb, vc.View, depth);
            else if (c is TextCell tc) Line(sb, depth, tc, tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " / " + tc.Detail));
        }

        static string DialogText(object d) => d switch
        {
            AlertArguments a => "alert: " + a.Title + " / " + a.Message + "   buttons: " + Buttons(d),
            ActionSheetArguments s => "action sheet: " + s.Title + "   buttons: " + Buttons(d),
            _ => "",
        };
        public static List<string> DialogButtons(object d) => d switch
        {
            AlertArguments a => new[] { a.Accept, a.Cancel }.Where(x => x != null).ToList(),
            ActionSheetArguments s => (s.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { s.Destruction, s.Cancel }).Where(x => x != null).ToList(),
            _ => new List<string>(),
        };
        static string Buttons(object d) => string.Join("  ", DialogButtons(d).Select((x, i) => (i + 1) + ") " + x));

        // ---- touches ----
        static void Focus(VisualElement v, bool on) => ((IVisualElementController)v).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, on);

        void SetFocus(VisualElement v)
        {
            foreach (var f in focusable.Where(x => x.IsFocused && x != v).ToList())
                Focus(f, false);
            Focus(v, true);
        }

        /// <summary>Answers the open dialog with a button (its text or 1-based number).</summary>
        public void Answer(string button)
        {
            var d = Dialogs.FirstOrDefault() ?? throw new InvalidOperationException("no alert is open");
            var list = DialogButtons(d);
            var text = int.TryParse(button, out var n) && n >= 1 && n <= list.Count ? list[n - 1] : list.FirstOrDefault(x => string.Equals(x, button, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException("no button " + button);
            Dialogs.RemoveAt(0);
            if (d is AlertArguments a) a.SetResult(a.Accept != null && text == a.Accept);
            else ((ActionSheetArguments)d).SetResult(text);
        }

        /// <summary>Taps a control: clicks a button or toolbar item, focuses an entry/picker, toggles a switch, sends tap gestures.</summary>
        public void Tap(object o)
        {
            switch (o)
            {
                case Button b: ((IButtonController)b).SendClicked(); break;
                case ToolbarItem t: ((IMenuItemController)t).Activate(); break;
                // The switch flips even when disabled, since the property is set directly; a phone
                // ignores touches on a disabled switch.
                case Switch sw: sw.IsToggled = !sw.IsToggled; break;
                // Focusing a picker marks it open but shows no dialog, unlike Android's picker
                // popup; the pick, date and time commands choose the value.
                case InputView or Picker or DatePicker or TimePicker: SetFocus((VisualElement)o); break;
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    // Each tap recognizer fires on one tap whatever its NumberOfTapsRequired,
                    // whereas a phone waits for that many taps.
                    foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v);
                    break;
                default: throw new ArgumentException("nothing to tap there");
            }
        }

        /// <summary>Taps row (0-based) of a list: selects its item and raises ItemTapped.</summary>
        public void TapRow(ListView lv, int row)
        {
            var rows = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            lv.NotifyRowTapped(row, rows[row]);
        }

        public static void Pick(Picker p, string item) =>
            p.SelectedIndex = int.TryParse(item, out var n) ? n - 1 : p.Items.IndexOf(p.Items.First(x => string.Equals(x?.Trim(), item.Trim(), StringComparison.OrdinalIgnoreCase)));

        public void OpenMenu()
        {
            FlyoutPage f = null;
            Leaf(Top, p => f ??= p as FlyoutPage);
            (f ?? throw new InvalidOperationException("this page has no side menu")).IsPresented = true;
        }

        /// <summary>Runs one typed command on the UI thread; returns a message for the user or null.</summary>
        public string Do(string line)
        {
            var w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return null;
            object At(int i) => int.TryParse(w[i], out var n) && n >= 1 && n <= Shown.Count ? Shown[n - 1] : throw new ArgumentException("no item " + w[i]);
            string Rest(int i) => w.Length > i ? w[i] : "";
            try
            {
                switch (w[0])
                {
                    // Text is set directly, so a disabled or read-only entry still takes it,
                    // unlike typing on a phone.
                    case "type": ((InputView)At(1)).Text = Rest(2); break;
                    case "tap": Tap(At(1)); break;
                    case "pick": Pick((Picker)At(1), Rest(2)); break;
                    case "item": TapRow((ListView)At(1), int.Parse(Rest(2)) - 1); break;
                    case "toggle": ((Switch)At(1)).IsToggled = !((Switch)At(1)).IsToggled; break;
                    case "date": ((DatePicker)At(1)).Date = DateTime.ParseExact(Rest(2), "yyyy-MM-dd", null); break;
                    case "time": ((TimePicker)At(1)).Time = TimeSpan.Parse(Rest(2)); break;
                    case "alert": Answer(line.Trim().Substring(5).Trim()); break;
                    case "back": Activity.OnBackPressed(); break;
                    case "menu": OpenMenu(); break;
                    case "show": break;
                    default: return "commands: type N <text> | tap N | pick N <number|text> | item N <row> | toggle N | date N yyyy-MM-dd | time N HH:mm | alert <button> | back | menu | show | quit";
                }
                return null;
            }
            catch (Exception ex) when (ex is ArgumentException or InvalidCastException or InvalidOperationException or FormatException or IndexOutOfRangeException)
            {
                return "? " + ex.Message;
            }
        }

        // ---- waiting ----
        /// <summary>Waits until the UI thread has nothing queued, no web request is in flight and no async handler is
        /// running (or one waits on an open dialog). A handler still waiting after about half a second of calm waits on
        /// something that is not coming (e.g. an alert from a page no longer shown, as on a phone) and is left waiting.
        /// False if that did not happen within the timeout.</summary>
        public bool Settle(int timeoutMs = 30000)
        {
            var sw = Stopwatch.StartNew();
            int quiet = 0, calm = 0;
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                var l = Looper.MainLooper;
                bool idle = l.IsIdle, still = l.IsQuiet && Volatile.Read(ref httpInFlight) == 0;
                // A page shown gets its platform: alerts it asked for before then are sent now.
                bool dialog = l.Run(() => { Leaf(Top, p => p.IsPlatformEnabled = true); return Dialogs.Count > 0; });
                quiet = still && (idle || dialog) ? quiet + 1 : 0;
                calm = still ? calm + 1 : 0;
                if (quiet >= 3 || calm >= 40) return true;
                Thread.Sleep(15);
            }
            return false;
        }

        // ---- the terminal ----
        /// <summary>Reads commands until "quit" or end of input; prints the screen whenever it changes.</summary>
        public void RunConsole(TextReader input, TextWriter output)
        {
            string last = null;
            object gate = new object();
            void Print(bool force)
            {
                var text = Looper.MainLooper.Run(Render);
                lock (gate) { if (force || text != last) { output.WriteLine(text); output.Flush(); last = text; } }
            }
            global::Android.Widget.Toast.Shown += t => { lock (gate) output.WriteLine("(toast) " + t); };
            global::Android.Content.Context.ActivityStarted += i => { lock (gate) output.WriteLine("(phone) " + i); };
            Settle();
            Print(true);
            var watcher = new Thread(() => { while (true) { Thread.Sleep(300); if (Settle(1000)) Print(false); } }) { IsBackground = true };
            watcher.Start();
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                var msg = Looper.MainLooper.Run(() => Do(line));
                if (msg != null) lock (gate) output.WriteLine(msg);
                Settle();
                Print(line.Trim() == "show" || msg != null);
            }
        }
    }
}
