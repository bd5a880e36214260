// Stands in for the Android-side plugins the Android head calls: Plugin.CurrentActivity, the push plugin's
// FirebasePushNotificationManager and the legacy Gcm.Client. No push service is reachable from this machine.
using Android.App;
using Android.Content;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity { Activity Activity { get; set; } }

    public static class CrossCurrentActivity
    {
        class Current_ : ICurrentActivity { public Activity Activity { get; set; } }
        public static ICurrentActivity Current { get; } = new Current_();
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class FirebasePushNotificationManager
    {
        /// <summary>A launch intent opened from a notification carries its data as extras; a pushed notification
        /// reaches this host only as the "param" extra, which MainActivity reads itself, so there is nothing more here.</summary>
        public static void ProcessIntent(Intent intent, bool enableDelayedResponse = true) { }
    }
}

namespace Gcm.Client
{
    public static class GcmClient
    {
        /// <summary>Device and manifest checks pass: the Droid manifest asks for INTERNET.</summary>
        public static void CheckDevice(Context context) { }
        public static void CheckManifest(Context context) { }
        /// <summary>Registration would go to Google's service, which this machine cannot reach; nothing is sent.</summary>
        public static void Register(Context context, params string[] senderIds) { }
    }
}
