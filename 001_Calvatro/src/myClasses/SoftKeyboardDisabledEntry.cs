/*
 * Derives from Xamarin.Forms Entry and adds no members or behaviour here.
 */
using Xamarin.Forms;

namespace Calvatro.myClasses
{
    public class SoftKeyboardDisabledEntry : Xamarin.Forms.Entry
    {
      public SoftKeyboardDisabledEntry()
        {
        }
    };
}
