/*
 * Checks rules kept by DTOs and helpers without any network: CustomerSignInDto's validation
 * attributes, parsing of an ExtData string into typed properties, JWT expiry checks in
 * TokenService, and claim reading in PrinozoAuthStateProvider. Validate collects every failure for
 * an object, so each assertion can look for one specific message among them.
 */
using System.ComponentModel.DataAnnotations;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Prinozo.DataModels.Dto;
using Prinozo.Integration.SPin.Models;
using Prinozo.Mobile.Shared;
using Xunit;

namespace Libraries.Tests;

public class RuleTests
{
    private static List<ValidationResult> Validate(object dto)
    {
        var results = new List<ValidationResult>();
        // With validateAllProperties false, only required-field attributes are checked, so the
        // phone-format rule would never run.
        Validator.TryValidateObject(dto, new ValidationContext(dto), results, validateAllProperties: true);
        return results;
    }

    [Fact]
    public void CustomerSignInDto_requires_a_valid_phone()
    {
        Assert.Empty(Validate(new CustomerSignInDto { Phone = "(555) 123-4567", FirstName = "Ann", LastName = "Lee" }));
        // A blank string fails as missing rather than as badly formatted.
        Assert.Contains(Validate(new CustomerSignInDto { Phone = " " }), r => r.ErrorMessage == "Phone number is required");
        Assert.Contains(Validate(new CustomerSignInDto { Phone = "call me" }), r => r.ErrorMessage == "Invalid phone number format");
    }

    [Fact]
    public void Spin_ExtData_fills_matching_properties_by_type()
    {
        // The parser is given an unknown key and an entry with no "=", and must skip both without
        // throwing. The card type with a space is read back without it.
        var reply = new response { ExtData = "Amount=10.00,Tip=1.50,CardType=MASTER CARD,AcntLast4=1111,Unknown=1,Bad" };
        reply.ParseExtData();
        Assert.Equal(10.00m, reply.Amount);
        Assert.Equal(1.50m, reply.Tip);
        Assert.Equal("MASTERCARD", reply.CardType);
        Assert.Equal("1111", reply.AcntLast4);
    }

    [Fact]
    public void TokenService_reads_the_expiry_of_a_jwt()
    {
        // The null! dependencies are never touched, because IsTokenValid works on the token string
        // alone.
        var tokens = new TokenService(null!, null!);
        string Jwt(DateTime expires) => new JwtSecurityTokenHandler().WriteToken(
            new JwtSecurityToken(notBefore: expires.AddHours(-2), expires: expires));
        // Only the expiry differs between the two tokens (five minutes ahead versus five minutes
        // past), and a string that is not a JWT counts as invalid rather than throwing.
        Assert.True(tokens.IsTokenValid(Jwt(DateTime.UtcNow.AddMinutes(5))));
        Assert.False(tokens.IsTokenValid(Jwt(DateTime.UtcNow.AddMinutes(-5))));
        Assert.False(tokens.IsTokenValid("not-a-token"));
    }

    [Fact]
    public void AuthState_reads_the_claims_of_a_base64url_payload()
    {
        // A non-ASCII claim value checks that the base64url payload is decoded as UTF-8.
        var jwt = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: [new Claim("name", "Zoë")]));
        Assert.Equal("Zoë", PrinozoAuthStateProvider.ParseClaimsFromJwt(jwt).Single(c => c.Type == "name").Value);
    }
}
