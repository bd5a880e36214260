/*
 * A web view subclass with a bindable string Uri property; the constructor adds no other setup.
 */
using System;
using Xamarin.Forms;

namespace Calvatro.myViewCells
{
	public class createPdf_view : Xamarin.Forms.WebView
	{

		/// <summary>
		/// Registered under the name "Uri" with a null default, so bindings and the Uri wrapper
		/// below read and write the same stored value.
		/// </summary>
		public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(createPdf_view), default(string));
		public string Uri
		{
			get { return (string)GetValue (UriProperty); }
			set { SetValue (UriProperty, value); }
		}

		public createPdf_view()
		{
		}


	}
}
