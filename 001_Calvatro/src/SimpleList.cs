/*
 * A ViewCell subclass whose constructor is empty, so it sets no View.
 */
using Xamarin.Forms;

namespace Calvatro
{
	public class SimpleList : ViewCell
	{
		public SimpleList()
		{
		}
	}
}
