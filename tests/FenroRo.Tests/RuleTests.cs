using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using FenroRo.Converters;
using FenroRo.Services;
using SharedModels;

namespace FenroRo.Tests;

public class RuleTests
{
    [Fact]
    public async Task Role_claims_become_an_upper_case_list_and_other_claims_are_left_out()
    {
        var token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims:
        [
            new Claim(ClaimTypes.Role, "Admin"), new Claim(ClaimTypes.NameIdentifier, "u-1"), new Claim(ClaimTypes.Role, "User"),
        ]));
        // The NameIdentifier claim is dropped, and roles keep their order, joined by ";".
        Assert.Equal("ADMIN;USER", await new AuthyService().GetAllRoles(token));
        // A token with no claims gives an empty string rather than null.
        Assert.Equal("", await new AuthyService().GetAllRoles(new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken())));
    }

    [Theory]
    [InlineData(TransStatus.Complete, 0f)]
    [InlineData(TransStatus.Failed, 1f)]
    [InlineData(TransStatus.Success, 1f)]
    public void Only_complete_rows_have_no_status_colour(TransStatus status, float alpha)
    {
        var colour = (Color)new StatusColor().Convert(status, typeof(Color), null, CultureInfo.InvariantCulture);
        Assert.Equal(alpha, colour.Alpha);
        // Complete is fully transparent (alpha 0); every other status is dark red (139, 0, 0).
        if (alpha > 0) Assert.Equal(Color.FromRgb(139, 0, 0), colour);
    }
}
