/*
 * Exercises three pieces directly. PasswordHasher must accept the password it hashed and refuse
 * one that differs in its last character. MfaDataHelper must rebuild the MFA string it parsed.
 * ValidationBehavior must answer an invalid request itself, in the result type its pipeline is
 * closed over, both for a plain IResult and for an IResult<TokenResponse>.
 */
using SystemManagement.Application.Common.Behaviors;
using SystemManagement.Application.Features.InternalUser;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Features.ValueCategories.Commands;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Utilities;
using SystemManagement.Application.Validators.Authentication;
using SystemManagement.Application.Validators.ValueCategory;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Tests.Application;

/// <summary>
/// Rules the sign-in and save jobs rest on, run without a database.
/// </summary>
public class RuleTests
{
    [Fact]
    public void PasswordHasher_accepts_the_right_password_and_refuses_a_wrong_one()
    {
        var hash = PasswordHasher.HashPassword("Secret#123");

        Assert.True(PasswordHasher.ValidatePassword("Secret#123", hash));
        Assert.False(PasswordHasher.ValidatePassword("Secret#124", hash));
    }

    [Fact]
    public void MfaDataHelper_parses_the_stored_string_and_writes_it_back()
    {
        // The asserts below tie the parts of this string to Type, HasBeenSet and Data. ToString
        // must give back the same text, so that parsing and saving leave a stored value unchanged.
        var helper = new MfaDataHelper("1|1|DATA~~~~~secret-value");

        Assert.Equal(InternalUserMfaEnums.MfaTypes.GoogleAuthenticator, helper.Type);
        Assert.True(helper.HasBeenSet);
        Assert.Equal("secret-value", helper.Data);
        Assert.Equal("1|1|DATA~~~~~secret-value", helper.ToString());
    }

    [Fact]
    public async Task ValidationBehavior_answers_an_invalid_request_with_its_own_failed_result_type()
    {
        var plain = new ValidationBehavior<AddUpdateValueCategoryCommand, IResult>(new AddUpdateValueCategoryCommandValidator());
        var generic = new ValidationBehavior<LoginWithGoogleAuthenticatorCommand, IResult<TokenResponse>>(new LoginWithGoogleAuthenticatorCommandValidator());

        // Each next delegate throws, so a request that got past validation would fail the test
        // instead of returning a result. The empty strings are what make the value-category
        // command invalid.
        var plainResult = await plain.Handle(new AddUpdateValueCategoryCommand(0, "", "", true, 1, 1, null), _ => throw new InvalidOperationException("handler ran"), default);
        var genericResult = await generic.Handle(new LoginWithGoogleAuthenticatorCommand(), _ => throw new InvalidOperationException("handler ran"), default);

        Assert.False(plainResult.Succeeded);
        Assert.NotEmpty(plainResult.Messages);
        Assert.False(genericResult.Succeeded);
        Assert.Contains("An username is required.", genericResult.Messages);
    }
}
