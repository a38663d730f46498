// Stand-in for Syncfusion's SfButton (Syncfusion.Buttons.XForms): a ContentView showing its Content view or Text;
// SendClicked() is the user's tap and raises Clicked. Nothing draws.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfButton), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (IsEnabled)
            {
                Clicked?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
