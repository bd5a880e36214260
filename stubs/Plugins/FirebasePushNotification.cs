// Stand-in for Plugin.FirebasePushNotification (a push service no registry here serves): topics
// are subscribed to, and no message ever arrives here.
namespace Plugin.FirebasePushNotification
{
    public class CrossFirebasePushNotification
    {
        public static CrossFirebasePushNotification Current { get; } = new CrossFirebasePushNotification();

        public void Subscribe(string topic)
        {
        }
    }
}
