/*
 * Sets up the Android host activity for the Xamarin.Forms app. It hands an optional "param" intent
 * extra to the shared App, requests fine-location permission, passes the launch intent to the
 * Firebase push plugin and registers with GCM. A static field exposes the running activity, and
 * leaving through back requires two presses within five seconds.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;

using Android.Support.V4.App;

using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;


namespace Calvatro.Droid
{
    [Activity(Label = "DrameLio", Icon = "@drawable/icon", Theme = "@style/MyTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Assigned in OnCreate before base.OnCreate, so it refers to the most recently created
        /// activity.
        /// </summary>
        public static MainActivity instance;

        /// <summary>
        /// Milliseconds of the last back press that showed the toast; it starts at 0, so the first
        /// press always shows it.
        /// </summary>
        private long lastPress;
        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            instance = this;
            base.OnCreate(bundle);

            // Registered before Forms.Init and LoadApplication so shared code can reach the
            // activity while the app starts.
            CrossCurrentActivity.Current.Activity = this;
            Xamarin.Forms.Forms.Init(this, bundle);

            var value = Intent.GetStringExtra("param"); // will be null if no value was passed           

            ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.AccessFineLocation }, 1);

            // Both branches process the intent the same way and differ only in passing the extra
            // or null to App.
            if (value != null)
            {
                LoadApplication(new App(value));

                FirebasePushNotificationManager.ProcessIntent(this.Intent, true);
            }
            else
            {
                LoadApplication(new App(null));
                FirebasePushNotificationManager.ProcessIntent(this.Intent, true);
            }

            RegisterWithGCM();
        }

        /// <summary>
        /// Register this device with the GCM service
        /// </summary>
        private void RegisterWithGCM()
        {
            // Check to ensure everything's set up right
            Gcm.Client.GcmClient.CheckDevice(this);
            // The device and manifest checks run before Register.
            Gcm.Client.GcmClient.CheckManifest(this);

            // Register for push notifications
            System.Diagnostics.Debug.WriteLine("Registering...");
            Android.Util.Log.Info("MainActivity", "Registering...");                       

            Gcm.Client.GcmClient.Register(this, new String[] { "YOUR_GCM_SENDER_ID" }); 
        }

        public override void OnBackPressed()
        {
            long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            // Example: a second press 3000 ms after the toast exits, since 3000 ≤ 5000; at 6000 ms
            // the toast shows again and the timer restarts.
            if (now - lastPress > 5000)
            {
                Android.Widget.Toast.MakeText(this, "Press back again to exit", Android.Widget.ToastLength.Long).Show();
                lastPress = now;
            }
            else
                base.OnBackPressed();
        }

    }
}
