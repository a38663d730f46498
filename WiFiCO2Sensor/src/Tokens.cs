/*
 * Holds the token endpoint's response and parses its ID token when asked.
 */
using System.IdentityModel.Tokens.Jwt;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// トークンエンドポイントの応答。プロパティ名はJSONのフィールド名そのまま
    /// </summary>
    public class Tokens
    {
        public string id_token { get; set; }
        public string access_token { get; set; }
        public string refresh_token { get; set; }

        /// <summary>
        /// id_tokenを解析したJWT
        /// </summary>
        public JwtSecurityToken IdToken
        {
            // The token is parsed again on every access, without checking the signature, and
            // ReadJwtToken throws on a null or malformed id_token.
            get { return new JwtSecurityTokenHandler().ReadJwtToken(id_token); }
        }
    }
}
