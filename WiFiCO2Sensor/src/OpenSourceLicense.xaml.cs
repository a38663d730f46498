/*
 * Code-behind for a page whose markup binds to the page itself, so taps pass a string to
 * TapCommand, which opens it.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;

namespace WiFiCO2Sensor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OpenSourceLicense : ContentPage
	{
		/// <summary>
		/// Each read builds a new Command, and the bound string parameter goes straight to
		/// Launcher.OpenAsync.
		/// </summary>
		public ICommand TapCommand => new Command<string>(async (url) => await Launcher.OpenAsync(url));

		public OpenSourceLicense()
		{
			InitializeComponent();
			// Binding to the page itself lets the markup reach TapCommand.
			BindingContext = this;
		}
	}
}
