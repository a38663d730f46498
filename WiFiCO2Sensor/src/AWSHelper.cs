/*
 * Handles sign-up, sign-in, password reset and sign-out against an Amazon Cognito user pool, and
 * links the signed-in user to an identity pool whose credentials feed cached S3 and SNS clients.
 * Two sign-in paths exist: ValidateUser runs SRP and keeps the access token in token, while the
 * hosted-login path (GetCognitoSnsUri, then GetTokensByCode, later RefreshTokens) fills _tokens
 * and saves it in Xamarin.Forms application properties, which the static constructor reads back on
 * the next start. All state is static and shared: credentials, token, _tokens and the lazily built
 * clients. SendAndReadStringAsync calls the REST host asynchronously with a bearer access token
 * and an API key. The nested API class calls the same host synchronously with the raw ID token and
 * maps each JSON reply to a DataClass type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Extensions.CognitoAuthentication;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.SimpleNotificationService;

using Xamarin.Forms;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// All members are static, so every caller in the app shares one set of credentials, tokens and
    /// cached clients.
    /// </summary>
    public class AWSHelper
    {
        /// <summary>
        /// The user pool ID is appended to the Cognito provider name to form the login key passed
        /// to AddLogin and RemoveLogin. That key has to be built the same way in LoadTokens,
        /// SaveTokens, ValidateUser and SignOut.
        /// </summary>
        static readonly string POOL_ID = "YOUR_USER_POOL_ID";
        static readonly string CLIENTAPP_ID = "YOUR_APP_CLIENT_ID";
        /// <summary>
        /// Sent as client_secret in both token-endpoint requests, GetTokensByCode and
        /// RefreshTokens, and not used by any other call here.
        /// </summary>
        static readonly string CLIENTAPP_SECLET = "YOUR_APP_CLIENT_SECRET";
        static readonly string FED_POOL_ID = "YOUR_IDENTITY_POOL_ID";
        /// <summary>
        /// Request paths such as "/sensors" are appended directly to this value, so it carries no
        /// trailing slash and each path starts with "/".
        /// </summary>
        static readonly string WFCO2HOST = Environment.GetEnvironmentVariable("WFCO2HOST") ?? "https://sensor-api.example/prod";
        /// <summary>
        /// Only SendAndReadStringAsync sends this as the x-api-key header. Requests made by the
        /// nested API class carry no API key.
        /// </summary>
        static readonly string xApiKey = "xxxx";
        /// <summary>
        /// Hosted login page that GetCognitoSnsUri opens. The token endpoint below exchanges the
        /// code it returns.
        /// </summary>
        static readonly string URI_COGNITO_SNS_LOGIN = Environment.GetEnvironmentVariable("URI_COGNITO_SNS_LOGIN") ?? "https://sensor-auth.example/login";
        static readonly string URI_COGNITO_SNS_TOKEN = Environment.GetEnvironmentVariable("URI_COGNITO_SNS_TOKEN") ?? "https://sensor-auth.example/oauth2/token";
        /// <summary>
        /// Under OAuth 2.0 the redirect_uri in a token request must equal the one sent in the
        /// authorization request, so GetCognitoSnsUri, GetTokensByCode and RefreshTokens all use
        /// this one value.
        /// </summary>
        static readonly string URI_COGNITO_SNS_REDIRECT = "sensorapp://redirect";

        static readonly string StageName = "prod";
        /// <summary>
        /// One client reused by SendAndReadStringAsync. GetTokensByCode and the nested API class
        /// each create and dispose their own.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        static CognitoAWSCredentials credentials; // Cognitoの認証情報
        static IAmazonS3 s3client;
        static AmazonSimpleNotificationServiceClient snsClient;
        /// <summary>
        /// Only ValidateUser sets this and only SignOut clears it. The hosted-login and refresh
        /// paths leave it unchanged.
        /// </summary>
        static string token; // IDトークン

        /// <summary>
        /// LoadTokens, GetTokensByCode and RefreshTokens fill this, and SignOut sets it back to
        /// null. It stays null after a password-only sign-in through ValidateUser.
        /// </summary>
        static Tokens _tokens; // リフレッシュのためトークンを保持
        public static Tokens Tokens { get { return _tokens; } }

        /// <summary>
        /// Runs before the first use of any member, so Application.Current must already exist by
        /// then or LoadTokens throws.
        /// </summary>
        static AWSHelper()
        {
            try
            {
                // Any failure while restoring a saved session is ignored, so the class still loads
                // and the user simply appears logged out.
                LoadTokens();
            }
            catch (Exception)
            {
                // なにもしない
            }
        }

        private static void LoadTokens()
        {
            // The refresh token's presence is the sole marker that a session was saved. The other
            // two keys are assumed to exist with it; otherwise the indexer throws, and the static
            // constructor swallows the exception.
            if (Application.Current.Properties.ContainsKey("Tokens.refresh_token"))
            {
                // The "as string" cast yields null for a stored value of another type rather than
                // throwing, so a bad entry gives a Tokens object with a null field.
                _tokens = new Tokens
                {
                    id_token = Application.Current.Properties["Tokens.id_token"] as string,
                    access_token = Application.Current.Properties["Tokens.access_token"] as string,
                    refresh_token = Application.Current.Properties["Tokens.refresh_token"] as string,
                };
                // Registering the restored ID token here makes IsLogin report true straight after
                // a restart, before any new sign-in.
                GetCredentials().AddLogin("cognito-idp.ap-northeast-1.amazonaws.com/" + POOL_ID, _tokens.id_token);
                return;
            }
        }

        private static void SaveTokens()
        {
            // The identity-pool login is registered before persisting, so calls made through the
            // shared credentials pick up the new ID token at once. The provider key must match the
            // one used in LoadTokens and ValidateUser.
            GetCredentials().AddLogin("cognito-idp.ap-northeast-1.amazonaws.com/" + POOL_ID, _tokens.id_token);
            // The Tokens property returns the same object as _tokens, so these lines persist
            // exactly what was just registered as the login.
            Application.Current.Properties["Tokens.id_token"] = Tokens.id_token;
            Application.Current.Properties["Tokens.access_token"] = Tokens.access_token;
            Application.Current.Properties["Tokens.refresh_token"] = Tokens.refresh_token;
            // The save task is not awaited, so the properties may not yet be on disk when this
            // method returns.
            Application.Current.SavePropertiesAsync();
        }

        // Cognitoの認証情報を取得する
        static CognitoAWSCredentials GetCredentials()
        {
            // Created on first use and never replaced, so the S3 and SNS clients and every later
            // AddLogin or RemoveLogin all use this one object.
            if (credentials == null)
            {
                // The identity pool is fixed to the Tokyo region, the same region used by every
                // other Cognito and SNS client here except UpdateAttribute's.
                credentials = new CognitoAWSCredentials(FED_POOL_ID, RegionEndpoint.APNortheast1);

            }
            return credentials;
        }

        // S3のClientを取得する
        public static IAmazonS3 GetS3Client(AmazonS3Config config)
        {
            // The first config passed in is the one that counts. Later calls return the cached
            // client and ignore their argument.
            if (s3client == null)
            {
                // The client holds the shared credentials object, so logins added or removed later
                // apply to the credentials this client uses.
                s3client = new AmazonS3Client(GetCredentials(), config);
            }
            return s3client;
        }

        public static AmazonSimpleNotificationServiceClient GetSnsClient()
        {
            if (snsClient == null)
            {
                // Cached like the S3 client and bound to the same shared credentials, with the
                // region fixed.
                snsClient = new AmazonSimpleNotificationServiceClient(GetCredentials(), RegionEndpoint.APNortheast1);
            }
            return snsClient;
        }

        // CognitoUserPoolを取得する
        public static AmazonCognitoIdentityProviderClient GetProvider()
        {
            // Stays null if the constructor throws. The exception then goes only to ShowException.
            AmazonCognitoIdentityProviderClient provider = null;
            try
            {
                // Anonymous credentials are enough for the unauthenticated user-pool calls:
                // sign-up, confirm, forgot-password and SRP. On failure this returns null, and
                // callers then fail on first use.
                provider = new AmazonCognitoIdentityProviderClient(new AnonymousAWSCredentials(), RegionEndpoint.APNortheast1);
            }
            catch (Exception e)
            {
                ShowException(e);
            }
            return provider;
        }

        // userpoolのユーザを取得する
        public static CognitoUser GetUser(string username)
        {
            // A new provider and pool are built on every call. Nothing is cached here, unlike the
            // CognitoUserPool property further down.
            AmazonCognitoIdentityProviderClient provider = GetProvider();
            CognitoUserPool pool = new CognitoUserPool(POOL_ID, CLIENTAPP_ID, provider);
            return pool.GetUser(username);
        }
        public static bool IsLogin()
        {
            // This is true once any login has been added to the shared credentials, whether from a
            // password sign-in or from restored tokens. It is false before GetCredentials has ever
            // run.
            return credentials?.LoginsCount > 0;
        }

        // ユーザの属性を更新する
        public static async Task<bool> UpdateAttribute(string mail, string gateway)
        {
            try
            {
                // This client is built without a region argument, unlike the other Cognito clients
                // here, so it falls back to the SDK's default region resolution.
                AmazonCognitoIdentityProviderClient provider = new AmazonCognitoIdentityProviderClient(GetCredentials());
                // The mail argument is used as the username to look up the user.
                CognitoUserPool pool = new CognitoUserPool(POOL_ID, CLIENTAPP_ID, provider);
                CognitoUser user = pool.GetUser(mail);
                // 属性の更新にはサインイン中のセッションが要るので、保持しているトークンを渡す
                user.SessionTokens = new CognitoUserSession(_tokens.id_token, _tokens.access_token, _tokens.refresh_token, DateTime.UtcNow, _tokens.IdToken.ValidTo);

                // Writes the gateway value to the custom attribute "custom:IMSI", which the user
                // pool must define for the update to succeed.
                Dictionary<string, string> attr = new Dictionary<string, string>
            {
                { "custom:IMSI", gateway },
            };
                await user.UpdateAttributesAsync(attr);
            }
            catch (Exception e)
            {
                ShowException(e);
                // Any failure, from a missing session to a service rejection, is reduced to false
                // with no detail.
                return false;
            }

            return true;
        }

        // ユーザを登録する
        public static async Task<bool> SignUpUser(string email, string password)
        {
            try
            {
                AmazonCognitoIdentityProviderClient provider = GetProvider();
                // The email is also the username, so sign-in later uses the same string.
                SignUpRequest req = new SignUpRequest
                {
                    ClientId = CLIENTAPP_ID,
                    Username = email,
                    Password = password,

                };
                // Only a username that looks like an address is sent as the email attribute. Any
                // other username signs up with no email attribute.
                if (email.Contains("@"))
                {
                    AttributeType attr = new AttributeType
                    {
                        Name = "email",
                        Value = email,
                    };
                    req.UserAttributes.Add(attr);
                }
                // Cognito rejects an existing username with UsernameExistsException. The catch
                // below turns that into a resend of the confirmation code, so repeating sign-up
                // for an unconfirmed user returns true.
                await provider.SignUpAsync(req);
            }
            catch (UsernameExistsException)
            {
                // 認証メールを再送する
                try
                {
                    CognitoUser user = GetUser(email);
                    await user.ResendConfirmationCodeAsync();
                }
                catch (Exception e)
                {
                    // 確認済みのユーザは再送できない
                    ShowException(e);
                    // Reached when the resend fails, for example for an already confirmed user.
                    return false;
                }
            }
            catch (Exception e)
            {
                ShowException(e);
                return false;
            }
            // True means either a new unconfirmed user was created or a fresh code was sent. Both
            // cases then expect VerifyAccessCode.
            return true;

        }

        // アクセスコードを検証する
        public static async Task<bool> VerifyAccessCode(string username, string code)
        {
            try
            {
                AmazonCognitoIdentityProviderClient provider = GetProvider();
                // The username must match the one used in SignUpUser, and the code is the one
                // Cognito sent for that sign-up or for its resend.
                ConfirmSignUpRequest req = new ConfirmSignUpRequest
                {
                    Username = username,
                    ConfirmationCode = code,
                    ClientId = CLIENTAPP_ID
                };

                await provider.ConfirmSignUpAsync(req);
            }
            catch (Exception e)
            {
                ShowException(e);
                return false;
            }
            return true;

        }

        // 暗証番号リセット
        public static async Task<bool> ResetPassword(string username)
        {
            try
            {
                CognitoUser user = GetUser(username);
                // Asks Cognito to send a reset code. That code is then passed with the new
                // password to UpdatePassword, so the two calls run in that order.
                await user.ForgotPasswordAsync();
            }
            catch (Exception e)
            {
                ShowException(e);
                return false;
            }

            return true;
        }

        // 暗証番号更新
        public static async Task<bool> UpdatePassword(string username, string code, string newpassword)
        {
            try
            {
                CognitoUser user = GetUser(username);
                // Fails and returns false if the code is wrong or expired, or if the new password
                // breaks the pool's password policy.
                await user.ConfirmForgotPasswordAsync(code, newpassword);
            }
            catch (Exception e)
            {
                ShowException(e);
                return false;
            }

            return true;
        }

        public static async Task<bool> ValidateUser(string username, string password)
        {
            try
            {
                AmazonCognitoIdentityProviderClient provider = GetProvider();
                CognitoUserPool pool = new CognitoUserPool(POOL_ID, CLIENTAPP_ID, provider);
                // The user is built directly with a null client secret and null user ID rather
                // than through pool.GetUser.
                CognitoUser user = new CognitoUser(username, CLIENTAPP_ID, pool, provider, null, null);
                InitiateSrpAuthRequest authRequest = new InitiateSrpAuthRequest()
                {
                    Password = password
                };
                // If Cognito answers with a challenge instead of tokens, AuthenticationResult is
                // null, the next lines throw, and the method returns false.
                AuthFlowResponse authResponse = await user.StartWithSrpAuthAsync(authRequest);

                // Makes sure the shared credentials object exists before the login is added to it.
                credentials = GetCredentials();
                string idToken = authResponse.AuthenticationResult.IdToken;
                // The access token, not the ID token, is what SendAndReadStringAsync sends as the
                // bearer token.
                token = authResponse.AuthenticationResult.AccessToken;
                // The ID token is linked to the federated identity before the identity ID is
                // fetched, so the ID resolves to this user rather than to an unauthenticated
                // identity.
                credentials.AddLogin("cognito-idp.ap-northeast-1.amazonaws.com/" + POOL_ID, idToken);
                await credentials.GetIdentityIdAsync();
                // The details returned are discarded, but a failure here still makes the sign-in
                // report false, even though the login is already on the credentials.
                await user.GetUserDetailsAsync();

            }
            catch (Exception e)
            {
                ShowException(e);
                return false;
            }
            return true;
        }

        public static bool SignOut()
        {
            try
            {
                // Uses the shared credentials field directly rather than GetCredentials, so it
                // assumes a sign-in or a token restore has already created it.
                AmazonCognitoIdentityProviderClient provider = new AmazonCognitoIdentityProviderClient(credentials);
                CognitoUserPool pool = new CognitoUserPool(POOL_ID, CLIENTAPP_ID, provider);
                // GetUser with no name returns the user pool's current user. The identity-pool
                // login and the kept and saved tokens are then removed, so IsLogin turns false and
                // a restart does not restore the session.
                CognitoUser user = pool.GetUser();
                user.SignOut();
                credentials.ClearCredentials();
                credentials.RemoveLogin("cognito-idp.ap-northeast-1.amazonaws.com/" + POOL_ID);
                _tokens = null;
                token = null;
                Application.Current.Properties.Remove("Tokens.id_token");
                Application.Current.Properties.Remove("Tokens.access_token");
                Application.Current.Properties.Remove("Tokens.refresh_token");
                // As in SaveTokens, the save is not awaited, so the removal may not be on disk
                // when this returns true.
                Application.Current.SavePropertiesAsync();
            }
            catch (Exception e)
            {
                ShowException(e);
                return false;
            }

            return true;
        }


        // apigatewayへリクエストし、レスポンスを返す(WFCO2_API)
        public static async Task<string> GetResponseAsync(string path)
        {
            // No error handling here: network errors propagate to the caller as exceptions, and
            // any status code's body is returned as text.
            return await SendAndReadStringAsync(HttpMethod.Get, path);
        }
        public static async Task<string> PutResponseAsync(string path, object data)
        {
            // A null data argument throws at GetType before any request is made.
            using (MemoryStream ms = new MemoryStream())
            {
                // The body is serialized with DataContractJsonSerializer, not System.Text.Json, so
                // member names follow data-contract rules for the runtime type of data.
                new DataContractJsonSerializer(data.GetType()).WriteObject(ms, data);
                // The serializer writes UTF-8 bytes, which are turned back into a string and then
                // re-encoded as UTF-8 by SendAndReadStringAsync.
                string body = Encoding.UTF8.GetString(ms.ToArray());
                return await SendAndReadStringAsync(HttpMethod.Put, path, body);
            }

        }
        public static async Task<string> DeleteResponseAsync(string path)
        {
            return await SendAndReadStringAsync(HttpMethod.Delete, path);
        }

        /// <summary>
        /// The status code is never checked. Callers get the response body even for error statuses,
        /// and only transport failures throw.
        /// </summary>
        public static async Task<string> SendAndReadStringAsync(HttpMethod method, string path, string body = "")
        {
            // GatewayAPI呼出
            // WFCO2HOST already ends with the stage name.
            HttpRequestMessage request = new HttpRequestMessage(method, $"{WFCO2HOST}{path}");
            // With no prior ValidateUser call the token is null, and the header is sent as "Bearer
            // " with nothing after it.
            request.Headers.Add("Authorization", "Bearer " + token);
            request.Headers.Add("x-api-key", xApiKey);
            // An empty body sends no content at all, rather than an empty JSON body.
            if (!string.IsNullOrEmpty(body))
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }
            // Uses the shared static HttpClient, so headers go on each request rather than on the
            // client.
            var response = await client.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }


        ///////////////////////////
        // Cognito+SNS連携
        ///////////////////////////
        // ログイン画面を呼び出すURIを作成する
        public static System.Uri GetCognitoSnsUri()
        {
            // The base path of the login endpoint is kept and the query is replaced.
            var ub = new UriBuilder(URI_COGNITO_SNS_LOGIN);
            // Values go into the query without escaping. response_type=code asks for the
            // authorization-code flow, whose code comes back on the redirect URI and goes to
            // GetTokensByCode.
            ub.Query = $"client_id={CLIENTAPP_ID}&redirect_uri={URI_COGNITO_SNS_REDIRECT}&response_type=code";
            return ub.Uri;
        }

        // パラメータからトークンを取得する
        public static Tokens GetTokensByCode(string code)
        {
            // The status code is not checked: whatever JSON the token endpoint returns, including
            // an error body, is parsed into Tokens and saved.
            using (HttpClient hc = new HttpClient())
            {
                var form = new Dictionary<string, string>
                {
                    {"client_id", CLIENTAPP_ID},
                    {"client_secret", CLIENTAPP_SECLET},
                    {"redirect_uri",URI_COGNITO_SNS_REDIRECT},
                    {"grant_type", "authorization_code" },
                    {"code", code},
                };

                // The token endpoint takes form-encoded fields, so the content goes out as
                // application/x-www-form-urlencoded.
                FormUrlEncodedContent content = new FormUrlEncodedContent(form);
                var postTask = hc.PostAsync(URI_COGNITO_SNS_TOKEN, content);
                // The token exchange runs synchronously, so _tokens and the saved properties are
                // already updated when the redirect handler continues. The authorization code is
                // single-use, so it must be exchanged once, right after it arrives.
                postTask.Wait();  // 非同期処理のため(code受領後即メソッドに来るため)waitする
                var readTask = postTask.Result.Content.ReadAsStringAsync();
                readTask.Wait();
                var opt = new JsonSerializerOptions
                {
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                // Token response fields are mapped by the exact property names of Tokens, since no
                // naming policy is set.
                _tokens = JsonSerializer.Deserialize<Tokens>(readTask.Result, opt);
                // Besides persisting, SaveTokens adds the new ID token as the identity-pool login,
                // so IsLogin is true once this returns.
                SaveTokens();
                return _tokens;
            }
        }

        // リフレッシュトークンIDを使用しトークンを再取得する
        public static Tokens RefreshTokens()
        {
            // Requires a prior restore or hosted login: with _tokens null, building the form
            // throws a NullReferenceException, which is not caught here.
            using (WebClient wc = new WebClient())
            {
                var form = new System.Collections.Specialized.NameValueCollection
                {
                    {"client_id", CLIENTAPP_ID},
                    {"client_secret", CLIENTAPP_SECLET},
                    {"redirect_uri",URI_COGNITO_SNS_REDIRECT},
                    {"grant_type", "refresh_token" },
                    {"refresh_token", _tokens.refresh_token },
                };

                // WebClient.UploadValues posts the fields form-encoded and throws a WebException
                // on an error status, so a rejected refresh token leaves _tokens unchanged.
                byte[] responseBytes = wc.UploadValues(URI_COGNITO_SNS_TOKEN, form);
                wc.Dispose();
                var responseJson = Encoding.UTF8.GetString(responseBytes);
                var opt = new JsonSerializerOptions
                {
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                // The refresh grant response is parsed into a fresh Tokens object, so the stored
                // refresh token is kept here and put back afterwards. Saving the parsed object
                // alone would lose the only way to refresh again.
                var refresh_token = _tokens.refresh_token; // リフレッシュトークンは上書きしない
                // A successful refresh reply carries new ID and access tokens but no refresh
                // token, which is why the kept value is restored below.
                _tokens = JsonSerializer.Deserialize<Tokens>(responseJson, opt);
                // This must run before SaveTokens, so that the persisted properties keep a usable
                // refresh token.
                _tokens.refresh_token = refresh_token;
                SaveTokens();
                return _tokens;
            }
        }

        // インターネットアクセス できなければ 例外を発する。
        public static void IsInternetAccess()
        {
            // Returns nothing: success means the download completed, and any failure surfaces as a
            // WebException to the caller.
            using (WebClient wc = new WebClient())
            {
                // The check target can be replaced by setting the INTERNET_CHECK_URL environment
                // variable.
                wc.DownloadString(Environment.GetEnvironmentVariable("INTERNET_CHECK_URL") ?? "https://www.google.co.jp");
                wc.Dispose();
            }
        }

        /// <summary>
        /// A cached anonymous provider kept apart from GetProvider, which builds a new one on each
        /// call.
        /// </summary>
        private static AmazonCognitoIdentityProviderClient cognitoIdentityProviderClient;

        public static AmazonCognitoIdentityProviderClient CognitoIdentityProviderClient
        {
            get
            {
                if (cognitoIdentityProviderClient == null)
                {
                    cognitoIdentityProviderClient = new AmazonCognitoIdentityProviderClient(new AnonymousAWSCredentials(), RegionEndpoint.APNortheast1);
                }
                return cognitoIdentityProviderClient;
            }
        }
        // CognitoUserPoolを取得する
        private static CognitoUserPool cognitoUserPool;
        /// <summary>
        /// Built once on top of the cached anonymous provider above, so it is suited only to calls
        /// that need no signed-in credentials.
        /// </summary>
        public static CognitoUserPool CognitoUserPool
        {
            get
            {
                if (cognitoUserPool == null)
                {
                    cognitoUserPool = new CognitoUserPool(POOL_ID, CLIENTAPP_ID, CognitoIdentityProviderClient);
                }
                return cognitoUserPool;
            }
        }
        /// <summary>
        /// The catch blocks in the Cognito methods pass errors here. The body is empty, so those
        /// failures reach callers only as a false or null return.
        /// </summary>
        public static void ShowException(Exception ex)
        {
        }

        // ================================================

        // API
        public static class API
        {


            // ====
            private static HttpResponseMessage BaseRequestApi(HttpMethod method, string path, string body, Dictionary<string, string> query)
            {
                // Each request uses a new HttpClient that is disposed when the response is
                // returned. The response content is already buffered by then, so callers can still
                // read it.
                using (HttpClient hc = new HttpClient())
                {
                    StringContent content = null;
                    if (!string.IsNullOrEmpty(body))
                    {
                        // GET and DELETE pass a null body, so they carry no content.
                        content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
                    }
                    if (query?.Count > 0)
                    {
                        // The query is form-encoded, so spaces become "+" and reserved characters
                        // are percent-escaped. For example, start=2024 end=a b gives
                        // "?start=2024&end=a+b". An empty or null dictionary adds no "?".
                        var queryTask = new FormUrlEncodedContent(query).ReadAsStringAsync();
                        queryTask.Wait();
                        path = $"{path}?{queryTask.Result}";
                    }

                    // As in SendAndReadStringAsync, the path is appended to the host, which already
                    // ends with the stage name.
                    HttpRequestMessage request = new HttpRequestMessage(method, WFCO2HOST + path);
                    // Setting null content is allowed and sends no body.
                    request.Content = content;

                    if (Tokens != null)
                    {
                        // The raw ID token is sent with no "Bearer" prefix. When no tokens are
                        // held, the request goes out with no Authorization header.
                        request.Headers.Add("Authorization", Tokens.id_token);
                    }

                    var task = hc.SendAsync(request);
                    // The call blocks until the response arrives. The response is returned even
                    // for non-success status codes, so callers deserialize whatever body comes
                    // back.
                    task.Wait();
                    return task.Result;
                }
            }

            // GET
            private static HttpResponseMessage GetApiRequest(string path, Dictionary<string, string> query)
            {
                // A null query adds no query string.
                return BaseRequestApi(HttpMethod.Get, path, null, query);
            }
            // POST
            private static HttpResponseMessage PostApiRequest(string path, string body)
            {
                return BaseRequestApi(HttpMethod.Post, path, body, null);
            }
            // PATCH
            private static HttpResponseMessage PatchApiRequest(string path, string body)
            {
                // PATCH is built from its verb string.
                return BaseRequestApi(new HttpMethod("PATCH"), path, body, null);
            }
            // DELETE
            private static HttpResponseMessage DeleteApiRequest(string path, Dictionary<string, string> query)
            {
                // No body is sent. Any parameters go in the query string.
                return BaseRequestApi(HttpMethod.Delete, path, null, query);
            }

            // ====
            public static DataClass.GetSensorDataDayResponse GetSensorDataDay(string sensorId, string start, string end)
            {
                // sensorId is placed in the path without escaping, so it must be safe as a path
                // segment.
                var path = $"/data/{sensorId}/day";
                var q = new Dictionary<string, string>();
                // A null start or end is left out of the query. With only start="2024-01-01" the
                // request path ends "/day?start=2024-01-01".
                if (start != null)
                {
                    q.Add("start", start);
                }
                if (end != null)
                {
                    q.Add("end", end);
                }
                var resp = GetApiRequest(path, q);

                // Blocks until the body is read. Together with the blocking send, a call from the
                // UI thread holds it for the whole round trip.
                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                // The encoder affects escaping only when writing JSON, so here it does not change
                // reading. With no case-insensitive option, JSON names must match the response
                // class's property names exactly.
                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                // The body is deserialized as-is. An error body that does not match the response
                // type gives default or null fields, or a JsonException if the text is not JSON.
                return JsonSerializer.Deserialize<DataClass.GetSensorDataDayResponse>(readTask.Result, options);
            }
            // ====
            public static DataClass.GetCsvDataDayResponse GetCsvDataDay(string sensorId, string start, string end)
            {
                // Same query rules as GetSensorDataDay. The reply is still parsed as JSON into
                // GetCsvDataDayResponse, not read as raw CSV.
                var path = $"/data/{sensorId}/day/csv";
                var q = new Dictionary<string, string>();
                if (start != null)
                {
                    q.Add("start", start);
                }
                if (end != null)
                {
                    q.Add("end", end);
                }
                var resp = GetApiRequest(path, q);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.GetCsvDataDayResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.GetSensorDataNowResponse GetSensorDataNow(string sensorId, string force)
            {
                var path = $"/data/{sensorId}/now";
                // force must be non-null, because ToString is called on it. Its text is sent
                // unchanged as the force parameter.
                var q = new Dictionary<string, string>
                {
                    { "force", force.ToString() },
                };
                var resp = GetApiRequest(path, q);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.GetSensorDataNowResponse>(readTask.Result, options);
            }
            // ====
            public static DataClass.GetSensorsResponse GetSensors()
            {
                // Takes no parameters, so the sensor list depends only on the Authorization header
                // from Tokens.
                var path = "/sensors";
                var resp = GetApiRequest(path, null);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.GetSensorsResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.CommonResponse PostSensorSettings(DataClass.PostSensorSettingsRequest request)
            {
                var path = "/sensors";
                var body = JsonSerializer.Serialize(request);

                var resp = PostApiRequest(path, body);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.CommonResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.GetCertResponse GetCert(string mac)
            {
                // The mac value is form-encoded into the query. A null mac would fail inside
                // FormUrlEncodedContent.
                var path = $"/sensors/cert";
                var q = new Dictionary<string, string>
                {
                    { "mac", mac }
                };

                var resp = GetApiRequest(path, q);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.GetCertResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.CommonResponse DeleteSensor(string sensorId)
            {
                var path = $"/sensors/{sensorId}";
                // An empty dictionary adds no query string, the same as passing null.
                var q = new Dictionary<string, string>();

                var resp = DeleteApiRequest(path, q);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.CommonResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.CommonResponse PatchSensorSettings(string sensorId, DataClass.PatchSensorSettingsRequest request)
            {
                var path = $"/sensors/{sensorId}";
                // Only the serialized request goes in the body. The sensor it applies to is named
                // in the path.
                var body = JsonSerializer.Serialize(request);

                var resp = PatchApiRequest(path, body);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.CommonResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.CommonResponse PostUpdateSensor(string sensorId, DataClass.PostUpdateSensorRequest request)
            {
                // Posts to the sensor's update sub-path. The reply is read as the common response
                // shape.
                var path = $"/sensors/{sensorId}/update";
                var body = JsonSerializer.Serialize(request);

                var resp = PostApiRequest(path, body);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.CommonResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.GetFwUpdateTextResponse GetFwUpdateText(string version)
            {
                var path = $"/version/sensors/text";
                // The version string goes in the query as ver.
                var q = new Dictionary<string, string>
                {
                    { "ver", version }
                };
                var resp = GetApiRequest(path, q);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.GetFwUpdateTextResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.GetLatestAppVersionResponse GetLatestAppVersion()
            {
                // Takes no parameters and needs no sensor context, but still carries the ID token
                // when one is held.
                var path = $"/version/app";
                var resp = GetApiRequest(path, null);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.GetLatestAppVersionResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.GetFwVersionResponse GetFwVersion(string sensorId)
            {
                // Asks for the firmware version of one sensor, named in the path.
                var path = $"/version/sensors/{sensorId}";
                var resp = GetApiRequest(path, null);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.GetFwVersionResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.GetLatestFwVersionResponse GetLatestFwVersion(DataClass.GetLatestFwVersionRequest latestFwRequest)
            {
                var path = $"/version/sensors";
                // latestFwRequest must be non-null. Only its model field is sent, as the model
                // query parameter.
                var q = new Dictionary<string, string>
                {
                    { "model", latestFwRequest.model },
                };
                var resp = GetApiRequest(path, q);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.GetLatestFwVersionResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.CommonResponse PostCopyUser(DataClass.PostCopyUserRequest request)
            {
                // Request body and response follow the same pattern as PostSensorSettings.
                var path = "/user/copy";
                var body = JsonSerializer.Serialize(request);

                var resp = PostApiRequest(path, body);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.CommonResponse>(readTask.Result, options);
            }

            // ====
            public static DataClass.CommonResponse PostMoveUser(DataClass.PostMoveUserRequest request)
            {
                // PostMoveUser posts to the "/user/change" path.
                var path = "/user/change";
                var body = JsonSerializer.Serialize(request);

                var resp = PostApiRequest(path, body);

                var readTask = resp.Content.ReadAsStringAsync();
                readTask.Wait();

                var options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping

                };
                return JsonSerializer.Deserialize<DataClass.CommonResponse>(readTask.Result, options);
            }

        }

    }

}
