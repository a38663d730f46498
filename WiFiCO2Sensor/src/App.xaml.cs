/*
 * Chooses the app's first page and keeps one shared MainPage for later navigation. At startup it
 * shows the sign-in page unless there is internet access, AWSHelper's check runs without throwing
 * and AWSHelper reports a login. The public navigation methods put that cached _mainPage back as
 * root whenever another page is showing. Sleep and resume are passed on to subscribers through
 * MessagingCenter.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.Licensing;
using WiFiCO2Sensor.Resources;

namespace WiFiCO2Sensor
{
    public class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Stays null until a MainPage is built, so starting on the sign-in page leaves it unset;
        /// later calls then reuse this one instance.
        /// </summary>
        MainPage _mainPage;

        public App()
        {
            // ローカライズ
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                var ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();

                AppResources.Culture = ci; // set the RESX for resource localization
                DependencyService.Get<ILocalize>().SetLocale(ci); // set the Thread for locale-aware methods
            }

            // License
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                MainPage = new SignInPage();
            }
            else
            {
                // インターネット接続チェック
                try
                {
                    // Its return value is ignored; only an exception from this call leads to the
                    // sign-in page.
                    AWSHelper.IsInternetAccess();
                }
                catch (Exception)
                {
                    MainPage = new SignInPage();
                    return;
                }
                if (!AWSHelper.IsLogin())
                {
                    MainPage = new  SignInPage();
                    return;
                }

                _mainPage = new MainPage();
                MainPage = _mainPage;
            }
        }        

        protected override void OnStart()
        {
        }

        /// <summary>
        /// Subscribers must listen with sender type App and this exact message name.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            MessagingCenter.Send<App>(this, "AppOnSleep");
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            MessagingCenter.Send<App>(this, "AppOnResume");
        }

        public void PopRoot()
        {
            // If another page, such as the sign-in page, is showing, the cached main page becomes
            // the root again before its stack is popped.
            if(MainPage.GetType() != typeof(MainPage))
            {
                MainPage = _mainPage;
            }
            _mainPage.PopRoot();
        }

        public void ReloadFlyoutPage()
        {
            if(_mainPage == null)
            {
                _mainPage = new MainPage();
            }
            // The reload is posted to the UI thread, so this method can be called from a
            // background thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _mainPage.ReloadFlyoutPage();
            });
        }

        public void SetMainPage()
        {
            if(_mainPage == null)
            {
                _mainPage = new MainPage();
                MainPage = _mainPage;
                // A new page is already at its root, so there is nothing to pop.
                return;
            }
            if (MainPage.GetType() != typeof(MainPage))
            {
                MainPage = _mainPage;
            }
            PopRoot();
        }

        public void BackMainPage()
        {
            if (_mainPage == null)
            {
                _mainPage = new MainPage();
                MainPage = _mainPage;
                return;
            }
            // Unlike SetMainPage, this leaves the main page's navigation stack as it is.
            if (MainPage.GetType() != typeof(MainPage))
            {
                MainPage = _mainPage;
            }
        }
    }
}
