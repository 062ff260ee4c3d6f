/*
 * Issues and checks HMAC-SHA256 signed JWTs that share one issuer and one symmetric key.
 * GenerateJwtToken returns a one-hour access token together with a three-day refresh token that
 * carries only the NameIdentifier claim. RefreshToken and ParseRefreshToken validate a refresh
 * token by swapping the accepted typ in GetTokenValidationParameters. RefreshToken then mints a
 * new access token from the claims that the caller's callback returns. Generate signs claims with
 * a caller-chosen expiry and no not-before time.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;

namespace Milavo.Common.Helpers
{

    public static class JwtHelper
    {
        private const string JWT_SECRET = "YOUR_JWT_SECRET_PLACEHOLDER_AT_LEAST_32_CHARS";
        private const string JWT_ISSUER = "MilavoApi";
        private const int REFRESH_TOKEN_EPIRATION_DAYS = 3;
        // The refresh token's typ header, so that neither token type validates as the other.
        private const string REFRESH_TOKEN_TYPE = "refresh+jwt";

        /// <summary>
        /// No TokenType is set, so the library's default JWT typ applies and the token passes the
        /// access-token validation parameters.
        /// </summary>
        public static string Generate(List<Claim> claims, DateTime expireAt)
        {
            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Issuer = JWT_ISSUER,
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey
                    (Encoding.UTF8.GetBytes(JWT_SECRET)),
                    SecurityAlgorithms.HmacSha256Signature),
                Expires = expireAt
            };

            var tokenHandler = new JwtSecurityTokenHandler();
            return tokenHandler.WriteToken(tokenHandler.CreateToken(tokenDescriptor));
        }

        /// <summary>
        /// The access token is built first, but a claims list without NameIdentifier still throws,
        /// and then no tokens are returned.
        /// </summary>
        public static JwtTokenResponse GenerateJwtToken(List<Claim> claims, int? expireMinutes = 60)
        {
            var accessToken = generateAccessToken(claims, expireMinutes);

            var nameIdentifierClaim = claims.FirstOrDefault(x => x.Type == ClaimTypes.NameIdentifier);

            if (nameIdentifierClaim == null)
                throw new Exception("Missing mandatory claim 'NameIdentifier'");

            // RefreshTokenExpiration in the response is this same UTC instant, three days from
            // now.
            var expireAt = DateTime.UtcNow.AddDays(REFRESH_TOKEN_EPIRATION_DAYS);

            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(new List<Claim>() { nameIdentifierClaim }),
                Issuer = JWT_ISSUER,
                TokenType = REFRESH_TOKEN_TYPE,
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(JWT_SECRET)), SecurityAlgorithms.HmacSha256Signature),
                Expires = expireAt
            };

            var tokenHandler = new JwtSecurityTokenHandler();
            var refreshToken = tokenHandler.WriteToken(tokenHandler.CreateToken(tokenDescriptor));

            return new JwtTokenResponse(accessToken, refreshToken, expireAt);
        }
     
        /// <summary>
        /// ClockSkew of zero means a token is rejected the moment its exp passes. Passing false for
        /// validateLifetime skips the nbf and exp checks entirely.
        /// </summary>
        public static TokenValidationParameters GetTokenValidationParameters(bool validateLifetime = true)
        {
            // Audience is never checked, so any token from this issuer and key passes regardless
            // of its audience; only the access token's typ passes, so a refresh token does not.
            return new TokenValidationParameters
            {
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(JWT_SECRET)),
                ValidateIssuerSigningKey = true,
                ValidateLifetime = validateLifetime,
                ClockSkew = TimeSpan.Zero,
                ValidateIssuer = true,
                ValidIssuer = JWT_ISSUER,
                ValidateAudience = false,
                ValidTypes = new[] { JwtConstants.HeaderType }
            };
        }

        public static async Task<string> RefreshToken(string refreshToken, Func<string, Task<List<Claim>>> getClaims)
        {
            var tokenValidationParameters = GetTokenValidationParameters();
            // The shared parameters are built fresh on each call, so overriding ValidTypes here
            // leaves access-token validation unchanged.
            tokenValidationParameters.ValidTypes = new[] { REFRESH_TOKEN_TYPE };

            // ValidateToken throws for a bad signature, a wrong issuer, an expired token or a typ
            // other than the refresh type.
            var principal = new JwtSecurityTokenHandler().ValidateToken(refreshToken, tokenValidationParameters, out var validatedToken);
            var jwtSecurityToken = validatedToken as JwtSecurityToken;

            // The header alg must be HS256, the value written for HmacSha256Signature. Any other
            // alg is refused even when the signature checks out.
            if (jwtSecurityToken == null || !jwtSecurityToken.Header.Alg.Equals(SecurityAlgorithms.HmacSha256, StringComparison.InvariantCultureIgnoreCase))
                throw new SecurityTokenException("Invalid token");

            // The refresh token holds only the NameIdentifier, which getClaims receives.
            var pk = principal.FindFirst(ClaimTypes.NameIdentifier)?.Value;

            List<Claim> claims;

            try
            {
                // pk is null when the token has no NameIdentifier claim. Any exception from
                // getClaims is rethrown wrapped, with the original kept as the inner exception.
                claims = await getClaims(pk);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to refresh token", ex);
            }

            // Only a new access token with the default 60 minutes is returned. The refresh token
            // itself is not renewed.
            return generateAccessToken(claims);
        }

        /// <summary>
        /// The validation and alg checks are the same as in RefreshToken. The named claim is then
        /// required to be a Guid, and each failure throws SecurityTokenException.
        /// </summary>
        public static Guid ParseRefreshToken(string refreshToken, string claimName)
        {
            var tokenValidationParameters = GetTokenValidationParameters();
            tokenValidationParameters.ValidTypes = new[] { REFRESH_TOKEN_TYPE };

            var tokenPrincipal = new JwtSecurityTokenHandler().ValidateToken(refreshToken, tokenValidationParameters, out var validatedToken);
            var jwtSecurityToken = validatedToken as JwtSecurityToken;

            if (jwtSecurityToken == null || !jwtSecurityToken.Header.Alg.Equals(SecurityAlgorithms.HmacSha256, StringComparison.InvariantCultureIgnoreCase))
                throw new SecurityTokenException("Invalid token");

            var pkStr = tokenPrincipal.Claims.FirstOrDefault(x => x.Type == claimName)?.Value;

            if (pkStr.IsEmpty())
                throw new SecurityTokenException($"Missing claim named '{claimName}'");

            if (!Guid.TryParse(pkStr, out var pk))
                throw new SecurityTokenException($"Failed to parse claim named: '{claimName}'");

            return pk;
        }

        #region private methods

        /// <summary>
        /// A null expireMinutes falls back to 60 minutes.
        /// </summary>
        private static string generateAccessToken(List<Claim> claims, int? expireMinutes = 60)
        {
            var tokenHandler = new JwtSecurityTokenHandler();

            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Issuer = JWT_ISSUER,
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(
                    Encoding.UTF8.GetBytes(JWT_SECRET)),
                    SecurityAlgorithms.HmacSha256Signature),
            };

            // Backdating nbf by two minutes lets a validating clock that runs up to two minutes
            // behind still accept the token, even though ClockSkew is zero. For example, a token
            // issued at 10:00 has nbf 09:58 and exp 11:00.
            tokenDescriptor.NotBefore = DateTime.UtcNow.AddMinutes(-2);
            tokenDescriptor.Expires = DateTime.UtcNow.AddMinutes(expireMinutes ?? 60);

            return tokenHandler.WriteToken(tokenHandler.CreateToken(tokenDescriptor));
        }
        #endregion
        /// <summary>
        /// Carries the result of GenerateJwtToken. The parameterless constructor allows the
        /// instance to be built empty and filled through its setters.
        /// </summary>
        public class JwtTokenResponse
        {
            public JwtTokenResponse()
            {

            }

            public JwtTokenResponse(string accessToken, string refreshToken, DateTime refreshTokenExpiration)
            {
                this.AccessToken = accessToken;
                this.RefreshToken = refreshToken;
                this.RefreshTokenExpiration = refreshTokenExpiration;
            }

            public string AccessToken { get; set; }

            public string RefreshToken { get; set; }

            public DateTime RefreshTokenExpiration { get; set; }
        }
    }
}
