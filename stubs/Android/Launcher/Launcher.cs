// Stands in for Android's launcher: Android's part of a start only. It makes MainActivity with an Intent whose "param"
// extra is the optional argument, calls its OnCreate on the main thread, then runs the text screen until "quit".
using System;
using Android.OS;
using Xamarin.Forms.Platform.Android;

static class Launcher
{
    static void Main(string[] args)
    {
        var looper = Looper.StartMain();
        Android.App.Activity.Finished += () => { Console.WriteLine("(app closed)"); Environment.Exit(0); };
        looper.Run(() =>
        {
            var activity = new Calvatro.Droid.MainActivity();
            if (args.Length > 0) activity.Intent.PutExtra("param", args[0]);
            activity.PerformCreate(null);
        });
        Screen.Current.RunConsole(Console.In, Console.Out);
    }
}
