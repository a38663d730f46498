// Stand-in for the request, response and exception types of AWS's user-pool client
// (AWSSDK.CognitoIdentityProvider, namespace Amazon.CognitoIdentityProvider.Model) that the app and the
// CognitoAuthentication stand-in use.
using System.Collections.Generic;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider.Model
{
    public class AttributeType
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class SignUpRequest
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public List<AttributeType> UserAttributes { get; set; } = new List<AttributeType>();
    }

    /// <summary>
    /// Empty in this stub, whereas the real SignUpResponse carries UserSub, UserConfirmed and
    /// CodeDeliveryDetails.
    /// </summary>
    public class SignUpResponse
    {
    }

    public class ConfirmSignUpRequest
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
        public string ConfirmationCode { get; set; }
    }

    public class ConfirmSignUpResponse
    {
    }

    public class AuthenticationResultType
    {
        public string IdToken { get; set; }
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// Empty in this stub, whereas the real one returns Username and UserAttributes.
    /// </summary>
    public class GetUserResponse
    {
    }

    public class UsernameExistsException : AmazonServiceException
    {
        public UsernameExistsException(string message) : base(message)
        {
        }
    }
}
