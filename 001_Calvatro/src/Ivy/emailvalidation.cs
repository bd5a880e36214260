/*
 * Shows an empty page whose content is a blank StackLayout with no controls added.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;


namespace Calvatro.Ivy
{
    public class emailvalidation : ContentPage
    {
        public emailvalidation()
        {
            StackLayout _layout = new StackLayout();
            this.Content = _layout;

        }
    }
}
