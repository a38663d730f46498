/*
 * Code-behind for a Xamarin.Forms content page whose only behavior is building its XAML-declared
 * controls on construction.
 */
using System.Net.Http;
using Xamarin.Forms;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentityProvider;
using Amazon.S3;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.S3.Model;
using Amazon.Extensions.CognitoAuthentication;
using System.Net.Http.Headers;
using System.Text.Json;

namespace WiFiCO2Sensor
{
    public partial class SignUpPage : ContentPage
    {
        public SignUpPage()
        {
            // Runs first because the generated fields for named XAML elements stay null until it
            // returns.
            InitializeComponent();
        }
    }

}
