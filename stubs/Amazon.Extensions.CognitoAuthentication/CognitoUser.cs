// Stand-in for AWS's CognitoUserPool, CognitoUser, InitiateSrpAuthRequest and AuthFlowResponse
// (Amazon.Extensions.CognitoAuthentication): the user-pool calls the app makes complete in memory against the users
// held by the AWSSDK.CognitoIdentityProvider stand-in. A password sign-in returns ID and access tokens as JWTs
// (HS256, signed with a key of this process) whose "sub" is the user's.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;

namespace Amazon.Extensions.CognitoAuthentication
{
    public class CognitoUserPool
    {
        internal readonly string PoolID;
        internal readonly string ClientID;
        readonly AmazonCognitoIdentityProviderClient provider;

        public CognitoUserPool(string poolID, string clientID, AmazonCognitoIdentityProviderClient provider)
        {
            PoolID = poolID;
            ClientID = clientID;
            this.provider = provider;
        }

        public CognitoUser GetUser(string userID)
        {
            return new CognitoUser(userID, ClientID, this, provider, null, null);
        }

        // The user last signed in to the pool (none after it signed out).
        public CognitoUser GetUser()
        {
            lock (UserPool.Users) return GetUser(UserPool.CurrentUser);
        }
    }

    public class InitiateSrpAuthRequest
    {
        public string Password { get; set; }
    }

    public class AuthFlowResponse
    {
        public AuthenticationResultType AuthenticationResult { get; set; }
    }

    // The tokens of a signed-in user's session; valid until their expiration time.
    public class CognitoUserSession
    {
        internal readonly DateTime ExpirationTime;

        public CognitoUserSession(string idToken, string accessToken, string refreshToken, DateTime issuedTime, DateTime expirationTime)
        {
            // Only the expiration time is kept here; the tokens and issue time passed in are
            // dropped, whereas the library's session exposes them as properties.
            ExpirationTime = expirationTime;
        }
    }

    public class CognitoUser
    {
        static readonly byte[] signingKey = Guid.NewGuid().ToByteArray();
        readonly string userID;
        readonly string clientID;
        readonly CognitoUserPool pool;

        public CognitoUserSession SessionTokens { get; set; }

        public CognitoUser(string userID, string clientID, CognitoUserPool pool, AmazonCognitoIdentityProviderClient provider, string clientSecret, string username)
        {
            this.userID = userID;
            this.clientID = clientID;
            this.pool = pool;
        }

        /// <summary>
        /// The library runs the SRP exchange with the service and, on success, stores the new
        /// session in SessionTokens; this stub compares the password in memory, leaves
        /// SessionTokens unset and returns no refresh token.
        /// </summary>
        public Task<AuthFlowResponse> StartWithSrpAuthAsync(InitiateSrpAuthRequest srpRequest)
        {
            lock (UserPool.Users)
            {
                UserPool.User user = UserPool.Users.TryGetValue(userID ?? "", out UserPool.User u) ? u : null;
                if (user == null || user.Password != srpRequest.Password)
                {
                    // The service reports these two cases as NotAuthorizedException and
                    // UserNotConfirmedException; this stub throws the base AmazonServiceException
                    // for both.
                    throw new AmazonServiceException("Incorrect username or password.");
                }
                if (!user.Confirmed)
                {
                    throw new AmazonServiceException("User is not confirmed.");
                }
                user.SignedIn = true;
                UserPool.CurrentUser = userID;
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                string iss = "https://cognito-idp.ap-northeast-1.amazonaws.com/" + pool.PoolID;
                string email = user.Attributes.TryGetValue("email", out string m) ? ",\"email\":\"" + m + "\"" : "";
                string common = "\"sub\":\"" + user.Sub + "\",\"iss\":\"" + iss + "\",\"iat\":" + now + ",\"exp\":" + (now + 3600);
                return Task.FromResult(new AuthFlowResponse
                {
                    AuthenticationResult = new AuthenticationResultType
                    {
                        IdToken = Jwt("{" + common + ",\"aud\":\"" + clientID + "\",\"token_use\":\"id\",\"cognito:username\":\"" + userID + "\"" + email + "}"),
                        AccessToken = Jwt("{" + common + ",\"client_id\":\"" + clientID + "\",\"token_use\":\"access\",\"username\":\"" + userID + "\"}"),
                    }
                });
            }
        }

        public Task<GetUserResponse> GetUserDetailsAsync()
        {
            lock (UserPool.Users) SignedInUser();
            // The response is always empty here, with no username or attributes, unlike the
            // library, which returns the user's details from the service.
            return Task.FromResult(new GetUserResponse());
        }

        // Needs a valid session on this object, as a user taken from the pool by name has none of its own.
        public Task UpdateAttributesAsync(IDictionary<string, string> attributes)
        {
            if (SessionTokens == null || SessionTokens.ExpirationTime <= DateTime.UtcNow)
            {
                throw new AmazonServiceException("User is not authenticated.");
            }
            lock (UserPool.Users)
            {
                UserPool.User user = UserPool.Find(userID);
                foreach (var a in attributes)
                {
                    user.Attributes[a.Key] = a.Value;
                }
            }
            return Task.CompletedTask;
        }

        public Task ResendConfirmationCodeAsync()
        {
            lock (UserPool.Users)
            {
                UserPool.User user = UserPool.Find(userID);
                if (user.Confirmed)
                {
                    throw new AmazonServiceException("User is already confirmed.");
                }
                UserPool.SendCode(userID, user);
            }
            return Task.CompletedTask;
        }

        public Task ForgotPasswordAsync()
        {
            lock (UserPool.Users) UserPool.SendCode(userID, UserPool.Find(userID));
            return Task.CompletedTask;
        }

        public Task ConfirmForgotPasswordAsync(string confirmationCode, string newPassword)
        {
            lock (UserPool.Users)
            {
                UserPool.User user = UserPool.Find(userID);
                UserPool.UseCode(user, confirmationCode);
                user.Password = newPassword;
            }
            return Task.CompletedTask;
        }

        public void SignOut()
        {
            lock (UserPool.Users)
            {
                if (userID != null && UserPool.Users.TryGetValue(userID, out UserPool.User user))
                {
                    user.SignedIn = false;
                }
                if (UserPool.CurrentUser == userID)
                {
                    UserPool.CurrentUser = null;
                }
            }
        }

        UserPool.User SignedInUser()
        {
            UserPool.User user = UserPool.Find(userID);
            if (!user.SignedIn)
            {
                throw new AmazonServiceException("User is not authenticated.");
            }
            return user;
        }

        static string Jwt(string payload)
        {
            string data = B64("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." + B64(payload);
            using (var h = new HMACSHA256(signingKey))
            {
                return data + "." + B64(h.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        static string B64(string text)
        {
            return B64(Encoding.UTF8.GetBytes(text));
        }

        static string B64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
