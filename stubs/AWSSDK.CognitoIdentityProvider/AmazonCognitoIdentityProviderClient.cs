// Stand-in for AWS's AmazonCognitoIdentityProviderClient (AWSSDK.CognitoIdentityProvider): the user pool's client.
// Sign-up and its confirmation complete in memory against the user pool held here (UserPool, shared with the
// CognitoAuthentication stand-in); a confirmation code is "mailed" by printing it.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;

[assembly: InternalsVisibleTo("Amazon.Extensions.CognitoAuthentication")]

namespace Amazon.CognitoIdentityProvider
{
    public class AmazonCognitoIdentityProviderClient
    {
        /// <summary>
        /// Both constructors ignore their credentials and region, whereas the real client uses them
        /// to reach the service.
        /// </summary>
        public AmazonCognitoIdentityProviderClient(AWSCredentials credentials)
        {
        }

        public AmazonCognitoIdentityProviderClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public Task<SignUpResponse> SignUpAsync(SignUpRequest request)
        {
            lock (UserPool.Users)
            {
                if (UserPool.Users.ContainsKey(request.Username))
                {
                    throw new UsernameExistsException("User already exists");
                }
                // Only length is checked here, whereas the real pool applies its configured
                // password policy.
                if (string.IsNullOrEmpty(request.Password) || request.Password.Length < 8)
                {
                    throw new AmazonServiceException("Password did not conform with policy: Password not long enough");
                }
                var user = new UserPool.User { Password = request.Password, Sub = Guid.NewGuid().ToString() };
                foreach (AttributeType a in request.UserAttributes)
                {
                    user.Attributes[a.Name] = a.Value;
                }
                UserPool.Users[request.Username] = user;
                UserPool.SendCode(request.Username, user);
            }
            // Returns an empty response, whereas the real service returns the new user's sub and
            // code delivery details.
            return Task.FromResult(new SignUpResponse());
        }

        public Task<ConfirmSignUpResponse> ConfirmSignUpAsync(ConfirmSignUpRequest request)
        {
            lock (UserPool.Users)
            {
                UserPool.User user = UserPool.Find(request.Username);
                // A wrong code throws a plain AmazonServiceException here, whereas the real
                // service throws CodeMismatchException.
                UserPool.UseCode(user, request.ConfirmationCode);
                user.Confirmed = true;
            }
            return Task.FromResult(new ConfirmSignUpResponse());
        }
    }

    // The users of the pool, kept for the life of the process.
    internal static class UserPool
    {
        internal class User
        {
            public string Password;
            public string Sub;
            public bool Confirmed;
            public bool SignedIn;
            public string Code;
            public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        }

        internal static readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        internal static string CurrentUser;

        internal static User Find(string username)
        {
            if (username == null || !Users.TryGetValue(username, out User user))
            {
                throw new AmazonServiceException("User does not exist.");
            }
            return user;
        }

        internal static void SendCode(string username, User user)
        {
            byte[] b = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(b);
            }
            user.Code = (BitConverter.ToUInt32(b, 0) % 1000000).ToString("D6");
            string to = user.Attributes.TryGetValue("email", out string mail) ? mail : username;
            Console.WriteLine("[mail to " + to + "] Your verification code is " + user.Code);
        }

        internal static void UseCode(User user, string code)
        {
            if (user.Code == null || code != user.Code)
            {
                throw new AmazonServiceException("Invalid verification code provided, please try again.");
            }
            user.Code = null;
        }
    }
}
