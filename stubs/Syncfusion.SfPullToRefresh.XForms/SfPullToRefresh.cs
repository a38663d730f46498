// Stand-in for Syncfusion's SfPullToRefresh (Syncfusion.SfPullToRefresh.XForms): a ContentView around its pullable
// content; Pull() is the user's pull: unless it is already refreshing, it sets IsRefreshing and raises Refreshing.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    [ContentProperty(nameof(PullableContent))]
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false, BindingMode.TwoWay);

        public View PullableContent
        {
            get => Content;
            set => Content = value;
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public event EventHandler Refreshing;

        public bool Pull()
        {
            if (IsRefreshing)
            {
                return false;
            }
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
