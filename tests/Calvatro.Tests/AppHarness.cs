using System;
using System.IO;
using System.Linq;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

// One app process with one local database: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calvatro.Tests
{
    /// <summary>
    /// Starts the program as the launcher does (MainActivity.OnCreate on the main thread, through the Android stand-in)
    /// and drives the page on screen as a user would: find a control by its text, type, tap, pick, answer alerts.
    /// Every action runs on the UI thread and then waits until the UI work it started (web calls too) has settled.
    /// </summary>
    public sealed class AppHarness
    {
        static readonly Looper Main;
        /// <summary>True once the app ended (back on the root page, or close_Application).</summary>
        public bool Closed { get; private set; }
        static AppHarness current;

        static AppHarness()
        {
            // A fresh home per test run, so Personal (the app's files folder: local databases) starts empty.
            var home = Path.Combine(Path.GetTempPath(), "calvatro-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(home, true); } catch (IOException) { } };
            // Enough pool threads from the start, so a web call a tap starts begins at once even on a busy machine (the
            // pool adds threads only slowly, and Settle takes half a second without one as nothing coming).
            System.Threading.ThreadPool.GetMinThreads(out var workers, out var io);
            System.Threading.ThreadPool.SetMinThreads(Math.Max(workers, 16), Math.Max(io, 16));
            Main = Looper.StartMain();
            Android.App.Activity.Finished += () => current.Closed = true;
            Android.OS.Process.Exit = code => current.Closed = true;
        }

        /// <summary>Starts the app (param as a pushed notification would pass it). Unless keepData, the app's data is
        /// cleared first, as a fresh install.</summary>
        public static AppHarness Start(string param = null, bool keepData = false)
        {
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            if (!keepData)
                foreach (var f in Directory.GetFiles(personal)) File.Delete(f);
            var h = current = new AppHarness();
            Main.Crash = null;
            Main.Run(() =>
            {
                var activity = new Droid.MainActivity();
                if (param != null) activity.Intent.PutExtra("param", param);
                activity.PerformCreate(null);
            });
            h.Settle();
            return h;
        }

        public Screen Screen => Screen.Current;
        public static iMyInterface Db => DependencyService.Get<iMyInterface>();

        /// <summary>Runs code on the UI thread.</summary>
        public T Ui<T>(Func<T> f) => Main.Run(f);
        public void Ui(Action a) { Main.Run(a); Settle(); }

        /// <summary>Waits for the UI thread, async handlers and web calls to finish (or an alert to wait for an answer).</summary>
        public void Settle()
        {
            Assert.True(Screen.Settle(), "the app did not settle within 30 s");
            var crash = Main.Crash;
            Main.Crash = null;
            Assert.True(crash == null, "the app crashed: " + crash);
        }
        /// <summary>Waits until cond (checked on the UI thread) holds.</summary>
        public bool WaitFor(Func<bool> cond, int timeoutMs = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end) { if (Ui(cond)) return true; System.Threading.Thread.Sleep(20); }
            return false;
        }

        /// <summary>The page shown (inside side menu, navigation and modal pages) and its title.</summary>
        public Page Page => Ui(() => Screen.Page);
        public string Title => Ui(() => Screen.Page?.Title);
        /// <summary>The text screen as the terminal shows it.</summary>
        public string Text => Ui(Screen.Render);

        /// <summary>A control on screen: a Label/Button/ToolbarItem/TextCell by its text, an Entry/Editor by placeholder
        /// or text, a Picker by title; exact (trimmed) text first, then containing it. text null: the first of type T.</summary>
        public T Find<T>(string text = null) where T : class
        {
            var found = Ui(() =>
            {
                Screen.Render();
                var all = Screen.Shown.OfType<T>().ToList();
                if (text == null) return all.FirstOrDefault();
                return all.FirstOrDefault(x => Texts(x).Any(t => t?.Trim() == text.Trim()))
                    ?? all.FirstOrDefault(x => Texts(x).Any(t => t != null && t.Contains(text)));
            });
            Assert.True(found != null, "not on screen: " + typeof(T).Name + " " + text + "\n" + Text);
            return found;
        }

        static string[] Texts(object o) => o switch
        {
            Label l => new[] { l.Text },
            Button b => new[] { b.Text },
            Entry e => new[] { e.Placeholder, e.Text },
            Editor e => new[] { e.Placeholder, e.Text },
            Picker p => new[] { p.Title },
            ToolbarItem t => new[] { t.Text },
            TextCell c => new[] { c.Text },
            _ => new string[0],
        };

        /// <summary>Types into the Entry/Editor with that placeholder (or text).</summary>
        public void Type(string placeholder, string text) { var v = Find<InputView>(placeholder); Ui(() => v.Text = text); }
        /// <summary>Taps the control with that text: button, toolbar item, tappable label/image, entry (focus), switch.</summary>
        public void Tap(string text) { var v = Find<object>(text); Ui(() => Screen.Tap(v)); }
        public void Tap(object control) => Ui(() => Screen.Tap(control));
        /// <summary>Picks an item (by text, or 1-based number) in the picker with that title (null: the first picker).</summary>
        public void Pick(string title, string item) { var p = Find<Picker>(title); Ui(() => Screen.Pick(p, item)); }
        /// <summary>Taps a row (0-based) of a list on screen (the first list unless given).</summary>
        public void TapRow(int row, ListView list = null) { var lv = list ?? Find<ListView>(); Ui(() => Screen.TapRow(lv, row)); }
        /// <summary>Taps the row whose cell shows a label with that text, in the first list holding one.</summary>
        public void TapRow(string text)
        {
            var label = Find<Label>(text);
            Ui(() =>
            {
                Element e = label;
                while (e != null && e is not Cell) e = e.Parent;
                var lv = (ListView)e.Parent;
                Screen.TapRow(lv, ((ITemplatedItemsView<Cell>)lv).TemplatedItems.IndexOf((Cell)e));
            });
        }
        /// <summary>Runs steps while the lab's server is out of reach (the phone still reports itself online): each call
        /// the app makes meanwhile fails as on a dropped network.</summary>
        public void LabDown(Action steps)
        {
            var flag = Path.Combine(SignInTests.Here(), "../../stubs/Server/.run/offline");
            File.WriteAllText(flag, "");
            try { steps(); } finally { File.Delete(flag); }
        }
        public void Back() => Ui(() => Screen.Activity.OnBackPressed());
        /// <summary>Opens the side menu and taps its item with that text.</summary>
        public void Menu(string item) { Ui(() => Screen.OpenMenu()); TapRow(item); }

        /// <summary>The open alert's message (an action sheet's title), or null.</summary>
        public string Alert => Ui(() => Screen.Dialogs.FirstOrDefault() switch { AlertArguments a => a.Message, ActionSheetArguments s => s.Title, _ => null });
        public string AlertTitle => Ui(() => (Screen.Dialogs.FirstOrDefault() as AlertArguments)?.Title);
        public string[] AlertButtons => Ui(() => Screen.Dialogs.Select(Screen.DialogButtons).FirstOrDefault()?.ToArray());
        /// <summary>Answers the open alert with that button (text or 1-based number; null: the last button, e.g. "Ok").</summary>
        public void Answer(string button = null)
        {
            Assert.True(Alert != null, "no alert open\n" + Text);
            Ui(() => Screen.Answer(button ?? Screen.DialogButtons(Screen.Dialogs[0]).Last()));
        }
    }
}
