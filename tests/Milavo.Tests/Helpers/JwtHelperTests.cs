/*
 * Tests JwtHelper's token pair, refresh token parsing and refresh. An access token validates under
 * GetTokenValidationParameters, but a refresh token does not, and ParseRefreshToken refuses an
 * access token, so neither can be used in place of the other. Refresh hands the refresh token's
 * NameIdentifier value to a caller's claims callback and builds a new access token from the claims
 * it returns.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Milavo.Common.Helpers;

namespace Milavo.Tests.Helpers;

public class JwtHelperTests
{
    private static List<Claim> claims(Guid id) => new() { new(ClaimTypes.NameIdentifier, id.ToString()), new(ClaimTypes.Name, "dana") };

    [Fact]
    public void GenerateJwtToken_GivesAccessTokenAndRefreshTokenThatReadsBack()
    {
        var id = Guid.NewGuid();

        var tokens = JwtHelper.GenerateJwtToken(claims(id));

        var access = new JwtSecurityTokenHandler().ValidateToken(tokens.AccessToken, JwtHelper.GetTokenValidationParameters(), out _);
        Assert.Equal("dana", access.Identity.Name);
        Assert.Equal(id, JwtHelper.ParseRefreshToken(tokens.RefreshToken, ClaimTypes.NameIdentifier));
        // The refresh token expires three days from now, allowing one minute for the time the test
        // takes.
        Assert.InRange(tokens.RefreshTokenExpiration, DateTime.UtcNow.AddDays(3).AddMinutes(-1), DateTime.UtcNow.AddDays(3));
        Assert.ThrowsAny<SecurityTokenException>(() => new JwtSecurityTokenHandler().ValidateToken(tokens.RefreshToken, JwtHelper.GetTokenValidationParameters(), out _));
        Assert.ThrowsAny<SecurityTokenException>(() => JwtHelper.ParseRefreshToken(tokens.AccessToken, ClaimTypes.NameIdentifier));
    }

    [Fact]
    public void GenerateJwtToken_WithoutNameIdentifier_Throws()
    {
        // The failure is a plain Exception whose message names the missing NameIdentifier claim.
        var ex = Assert.Throws<Exception>(() => JwtHelper.GenerateJwtToken(new List<Claim> { new(ClaimTypes.Name, "dana") }));
        Assert.Contains("NameIdentifier", ex.Message);
    }

    [Fact]
    public void ParseRefreshToken_RefusesForeignKeyNonGuidAndMissingClaim()
    {
        var handler = new JwtSecurityTokenHandler();
        // Same claims and issuer as JwtHelper's tokens, but signed with a key of its own, so its
        // signature does not match.
        var foreign = handler.WriteToken(handler.CreateToken(new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(claims(Guid.NewGuid())),
            Issuer = "MilavoApi",
            Expires = DateTime.UtcNow.AddHours(1),
            SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(new string('k', 48))), SecurityAlgorithms.HmacSha256Signature)
        }));
        Assert.ThrowsAny<SecurityTokenException>(() => JwtHelper.ParseRefreshToken(foreign, ClaimTypes.NameIdentifier));

        // Generating accepts a NameIdentifier that is not a Guid; only parsing refuses it, with
        // exactly SecurityTokenException.
        var notGuid = JwtHelper.GenerateJwtToken(new List<Claim> { new(ClaimTypes.NameIdentifier, "not-a-guid") }).RefreshToken;
        Assert.Throws<SecurityTokenException>(() => JwtHelper.ParseRefreshToken(notGuid, ClaimTypes.NameIdentifier));
        // Asking for a claim type the token lacks also fails with SecurityTokenException.
        Assert.Throws<SecurityTokenException>(() => JwtHelper.ParseRefreshToken(notGuid, "account"));
    }

    [Fact]
    public async Task RefreshToken_IssuesAccessTokenFromGetClaims_AndWrapsTheirFailure()
    {
        var id = Guid.NewGuid();
        var tokens = JwtHelper.GenerateJwtToken(claims(id));
        string subject = null;

        // The callback gets the NameIdentifier value as a string, and only the claims it returns
        // go into the new access token.
        var access = await JwtHelper.RefreshToken(tokens.RefreshToken, pk =>
        {
            subject = pk;
            return Task.FromResult(new List<Claim> { new(ClaimTypes.Role, "parent") });
        });

        Assert.Equal(id.ToString(), subject);
        var principal = new JwtSecurityTokenHandler().ValidateToken(access, JwtHelper.GetTokenValidationParameters(), out _);
        Assert.Equal("parent", principal.FindFirst(ClaimTypes.Role).Value);
        await Assert.ThrowsAnyAsync<SecurityTokenException>(() => JwtHelper.RefreshToken(tokens.AccessToken, _ => Task.FromResult(new List<Claim>())));
        // A failing callback comes back wrapped in a plain Exception that keeps the original as
        // InnerException.
        var ex = await Assert.ThrowsAsync<Exception>(() => JwtHelper.RefreshToken(tokens.RefreshToken, _ => throw new InvalidOperationException("gone")));
        Assert.IsType<InvalidOperationException>(ex.InnerException);
    }
}
