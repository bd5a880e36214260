// Stands in for the Android host's own API (Android.App, Android.OS, Android.Content, Android.Net, Android.Telephony,
// Android.Util, Android.Widget, Android.Graphics, Android.Manifest, Android.Support.V4.App): the members the Android
// head calls, doing on this machine what the phone would do.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        public Android.Content.Intent Intent { get; set; } = new Android.Content.Intent();
        public bool IsFinishing { get; private set; }
        /// <summary>Raised when the activity finishes (the last activity: the app ends).</summary>
        public static event Action Finished;

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        /// <summary>The system's call into the activity, as the launcher makes it.</summary>
        public void PerformCreate(Android.OS.Bundle bundle) => OnCreate(bundle);
        public virtual void OnBackPressed() => Finish();
        public void Finish() { IsFinishing = true; Finished?.Invoke(); }
    }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;
        /// <summary>What ending this process does; the launcher leaves it at Environment.Exit, a test host may replace it.</summary>
        public static Action<int> Exit = code => Environment.Exit(code);
        public static void KillProcess(int pid) { if (pid == MyPid()) Exit(0); }
    }

    /// <summary>The main thread's message loop: one thread runs all UI work, as on a phone.</summary>
    public sealed class Looper : SynchronizationContext
    {
        public static Looper MainLooper { get; private set; }
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        int busy, pendingOps;
        public Thread Thread { get; private set; }
        public bool IsCurrentThread => Thread.CurrentThread == Thread;
        /// <summary>True when nothing is queued, running, or awaited by an async void handler.</summary>
        public bool IsIdle => IsQuiet && Volatile.Read(ref pendingOps) == 0;
        /// <summary>True when nothing is queued or running.</summary>
        public bool IsQuiet => queue.Count == 0 && Volatile.Read(ref busy) == 0;
        public int PendingOperations => Volatile.Read(ref pendingOps);
        /// <summary>The last exception UI code left unhandled (on a phone: the app crashes); a test host reads it.</summary>
        public Exception Crash { get; set; }

        /// <summary>Starts the main thread and its loop; returns the looper.</summary>
        public static Looper StartMain()
        {
            var l = new Looper();
            var ready = new ManualResetEventSlim();
            l.Thread = new Thread(() => { SetSynchronizationContext(l); ready.Set(); l.Loop(); }) { IsBackground = true, Name = "main" };
            l.Thread.Start();
            ready.Wait();
            return MainLooper = l;
        }

        void Loop()
        {
            foreach (var (cb, state) in queue.GetConsumingEnumerable())
            {
                try { cb(state); }
                catch (Exception e) { Crash = e; Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e); }
                finally { Interlocked.Decrement(ref busy); }
            }
        }

        public override void Post(SendOrPostCallback d, object state) { Interlocked.Increment(ref busy); queue.Add((d, state)); }
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrentThread) { d(state); return; }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } catch (Exception e) { error = e; } finally { done.Set(); } }, state);
            done.Wait();
            if (error != null) throw new AggregateException(error);
        }
        public void Run(Action a) => Send(_ => a(), null);
        public T Run<T>(Func<T> f) { T r = default; Send(_ => r = f(), null); return r; }
        public override void OperationStarted() => Interlocked.Increment(ref pendingOps);
        public override void OperationCompleted() => Interlocked.Decrement(ref pendingOps);
        public override SynchronizationContext CreateCopy() => this;
    }
}

namespace Android.Content
{
    public class Context
    {
        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public Res.AssetManager Assets { get; } = new Res.AssetManager();
        /// <summary>Intents handed to other apps (dialer, messages), newest last.</summary>
        public static readonly List<Intent> Started = new List<Intent>();
        public static event Action<Intent> ActivityStarted;
        public virtual void StartActivity(Intent intent) { Started.Add(intent); ActivityStarted?.Invoke(intent); }
    }

    public class Intent
    {
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionSendto = "android.intent.action.SENDTO";
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public override string ToString() => Action + " " + Data;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public class ResolveInfo { }

    /// <summary>This host has no other apps installed, so no intent resolves to a service or activity.</summary>
    public class PackageManager
    {
        public IList<ResolveInfo> QueryIntentServices(Intent intent, int flags) => new List<ResolveInfo>();
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) => new List<ResolveInfo>();
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's bundled assets: the Assets folder next to the program.</summary>
    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string s) { text = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.Telephony
{
    public enum PhoneType { None = 0, Gsm = 1, Cdma = 2, Sip = 3 }

    /// <summary>This host is a phone with a GSM radio.</summary>
    public class TelephonyManager
    {
        public PhoneType PhoneType => PhoneType.Gsm;
        public static TelephonyManager FromContext(Android.Content.Context context) => new TelephonyManager();
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg) { System.Diagnostics.Debug.WriteLine("I/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        public static event Action<string> Shown;
        public static string Last { get; private set; }
        readonly string text;
        Toast(string t) { text = t; }
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() { Last = text; Shown?.Invoke(text); }
    }

    public class TextView
    {
        public Android.Graphics.Typeface Typeface { get; set; }
    }
}

namespace Android.Graphics
{
    public class Typeface
    {
        public byte[] Data { get; private set; }
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            using var s = mgr.Open(path);
            using var m = new MemoryStream();
            s.CopyTo(m);
            return new Typeface { Data = m.ToArray() };
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>The user grants every permission asked for (the stand-in phone has no dialog).</summary>
        public static readonly List<string> Granted = new List<string>();
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => Granted.AddRange(permissions);
    }
}
