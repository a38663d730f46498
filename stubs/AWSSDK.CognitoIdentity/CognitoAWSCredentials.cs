// Stand-in for AWS's CognitoAWSCredentials (AWSSDK.CognitoIdentity): the identity pool's credentials. It keeps the
// logins added to it, names the identity from the pool and the logins' subjects, and hands out credentials derived
// from that identity and the login tokens, which the AWS SDK signs requests with. Nothing goes over the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        readonly string identityPoolId;
        readonly RegionEndpoint region;
        readonly string unauthenticated = Guid.NewGuid().ToString();
        readonly Dictionary<string, string> logins = new Dictionary<string, string>();

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            this.identityPoolId = identityPoolId;
            this.region = region;
        }

        public int LoginsCount
        {
            get { lock (logins) return logins.Count; }
        }

        public void AddLogin(string providerName, string token)
        {
            lock (logins) logins[providerName] = token;
        }

        // Only makes the next request fetch credentials anew; these are derived on each request, so nothing is kept
        // to forget. The logins stay.
        public void ClearCredentials()
        {
        }

        // Forgets one provider's login; without logins the identity is an unauthenticated one.
        public void RemoveLogin(string providerName)
        {
            lock (logins) logins.Remove(providerName);
        }

        public Task<string> GetIdentityIdAsync()
        {
            return Task.FromResult(IdentityId());
        }

        public override ImmutableCredentials GetCredentials()
        {
            string tokens;
            lock (logins) tokens = string.Join("|", logins.OrderBy(l => l.Key).Select(l => l.Value));
            string id = IdentityId();
            string key = Hex(Hash("key|" + id)).Substring(0, 16).ToUpperInvariant();
            return new ImmutableCredentials("ASIA" + key, Convert.ToBase64String(Hash("secret|" + id + "|" + tokens)),
                Convert.ToBase64String(Hash("session|" + tokens)));
        }

        // The same pool and the same login subjects give the same identity, as the identity pool does.
        string IdentityId()
        {
            string who;
            lock (logins) who = logins.Count == 0 ? "unauthenticated|" + unauthenticated
                : string.Join("|", logins.OrderBy(l => l.Key).Select(l => l.Key + "=" + Subject(l.Value)));
            byte[] h = Hash(identityPoolId + "|" + who);
            Array.Resize(ref h, 16);
            return region.SystemName + ":" + new Guid(h);
        }

        // The "sub" claim of a JWT; a token that is not one stands for itself.
        static string Subject(string token)
        {
            try
            {
                string part = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
                string json = Encoding.UTF8.GetString(Convert.FromBase64String(part.PadRight(part.Length + (4 - part.Length % 4) % 4, '=')));
                Match m = Regex.Match(json, "\"sub\"\\s*:\\s*\"([^\"]*)\"");
                if (m.Success)
                {
                    return m.Groups[1].Value;
                }
            }
            catch (Exception)
            {
            }
            return token;
        }

        static byte[] Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
