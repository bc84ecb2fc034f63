/*
 * Exercises the public-account endpoints through the in-process server, one fact per job. Each
 * test registers its own accounts through the admin client, using Guid-based emails and unique
 * names, so tests sharing the server collection and its database do not collide. Calls go through
 * PostAsync, which throws on a non-success status. Refusals are therefore read as a Result with
 * Succeeded false and its messages, and only raw status checks use PostAsJsonAsync. Mail checks
 * read the files the server writes into its mail folder. One test sets an API key straight through
 * the database context.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using SystemManagement.Application.Features.ExternalSettings.Queries;
using SystemManagement.Application.Features.ExternalUser.Commands;
using SystemManagement.Application.Features.ExternalUser.Queries;
using SystemManagement.Application.Features.ExternalUserSettings.Commands;
using SystemManagement.Application.Features.ExternalUserSettings.Queries;
using SystemManagement.Application.Requests;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.Application.Responses.ExternalUser;
using SystemManagement.Application.Responses.ExternalUserSettings;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Infrastructure.Contexts;
using SystemManagement.Shared.Constants;
using SystemManagement.Shared.Wrapper;
using ExternalPassThru = SystemManagement.Application.Features.ExternalUser.Commands.PassThruAuthenticationCommand;
using InternalPassThru = SystemManagement.Application.Features.InternalUser.Commands.PassThruAuthenticationCommand;

namespace SystemManagement.Tests.Server;

/// <summary>
/// The public-account API jobs that no page calls, each through its endpoint, on accounts
/// registered through the register endpoint.
/// </summary>
[Collection(ServerCollection.Name)]
public class ExternalUserApiTests(ServerFixture server)
{
    /// <summary>
    /// Registration refuses a taken email and a mismatched confirmation, each with exactly one
    /// message.
    /// </summary>
    [Fact]
    public async Task Registering_refuses_a_taken_email_and_unequal_passwords()
    {
        var admin = await server.CreateAdminClientAsync();
        var account = await admin.RegisterPublicAccountAsync();
        // A second, unused registrant backs both commands, so the first refusal can only come from
        // the email already used by the account.
        var registrantId = await admin.AddStubRegistrantAsync();
        RegisterExternalUserCommand Command(string email, string confirmPassword) => new()
        {
            Email = email, Password = "Public#123", ConfirmPassword = confirmPassword, LastName = "Lee",
            DateOfBirth = new DateTime(1980, 5, 17), Number = registrantId.ToString(), RecordType = "Voter", County = "Adams County"
        };

        // Both refusals come back with a success status, since PostAsync would throw otherwise.
        var taken = await server.CreateClient().PostAsync<Result<TokenResponse>>("api/ExternalUser/RegisterExternalUserCommand", Command(account.Email, "Public#123"));
        var unequal = await server.CreateClient().PostAsync<Result<TokenResponse>>("api/ExternalUser/RegisterExternalUserCommand", Command($"{Guid.NewGuid():N}@public.test", "Public#124"));

        Assert.Equal("An account with that email already exists.", Assert.Single(taken.Messages));
        Assert.Equal("Passwords do not match", Assert.Single(unequal.Messages));
    }

    /// <summary>
    /// The forgot-password mail is addressed to the account's email and links to the caller's
    /// website.
    /// </summary>
    [Fact]
    public async Task The_forgot_password_mail_reaches_the_public_account()
    {
        var account = await (await server.CreateAdminClientAsync()).RegisterPublicAccountAsync();
        // A Guid in the website makes it unique, so the Single lookup below finds this test's mail
        // among every file in the shared mail folder.
        var website = $"http://reset.test/{Guid.NewGuid():N}";

        var sent = await server.CreateClient().PostAsync<Result<bool>>("api/ExternalUser/ExternalForgotEmailPasswordCommand", new { id = account.Id, website });

        Assert.True(sent.Succeeded && sent.Data, string.Join("; ", sent.Messages));
        var mail = Directory.GetFiles(server.MailFolder).Select(File.ReadAllText).Single(text => text.Contains(website));
        // The address is checked on the To: header line only, not anywhere in the body.
        Assert.Contains(account.Email, mail.Split('\n').Single(line => line.StartsWith("To:")));
        // A forgot-password mail carries type=0; the id that follows is what MailedResetId
        // extracts.
        Assert.Contains($"{website}/ResetPassword?type=0&id=", mail);
    }

    /// <summary>
    /// Only the mailed reset id is accepted; after the reset, the new password signs in and the old
    /// one is refused.
    /// </summary>
    [Fact]
    public async Task A_reset_public_password_signs_in_and_the_old_one_no_longer_does()
    {
        var account = await (await server.CreateAdminClientAsync()).RegisterPublicAccountAsync();
        var anonymous = server.CreateClient();
        // MailedResetId picks the newest mail to the address, so this mail is the one it reads
        // even though the website is shared.
        await anonymous.PostAsync<Result<bool>>("api/ExternalUser/ExternalForgotEmailPasswordCommand", new { id = account.Id, website = "http://localhost" });
        ResetExternalUserPasswordCommand Reset(string resetId) => new(new ResetPasswordRequest { Email = account.Email, Id = resetId, NewPassword = "Changed#123", ConfirmPassword = "Changed#123", PasswordExpirationTime = 90 });

        // A random Guid was never mailed, so the reset with it is refused.
        var unmailed = await anonymous.PostAsync<Result>("api/ExternalUser/ResetExternalUserPasswordCommand", Reset(Guid.NewGuid().ToString()));
        var reset = await anonymous.PostAsync<Result>("api/ExternalUser/ResetExternalUserPasswordCommand", Reset(server.MailedResetId(account.Email)));

        // Comparing with a collection expression checks the whole message list, so "Invalid reset
        // link" must be its only entry.
        Assert.Equal(["Invalid reset link"], unmailed.Messages);
        Assert.True(reset.Succeeded, string.Join("; ", reset.Messages));
        Assert.True((await LoginAsync(anonymous, account.Email, "Changed#123")).Succeeded);
        Assert.Equal("Invalid Credentials.", Assert.Single((await LoginAsync(anonymous, account.Email, account.Password)).Messages));
    }

    /// <summary>
    /// One staff API key yields a staff token for a staff login and a public token for a registrant
    /// id; a wrong key gets one message.
    /// </summary>
    [Fact]
    public async Task A_staff_api_key_passes_through_to_a_staff_token_and_a_public_token()
    {
        var account = await (await server.CreateAdminClientAsync()).RegisterPublicAccountAsync();
        var apiKey = Guid.NewGuid().ToString();
        // The key is written on the admin's staff account through the context in a scope of its
        // own and saved before the scope is disposed, so the calls below see it.
        using (var scope = server.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<SystemManagementContext>();
            db.InternalAccounts.Single(a => a.Login == server.AdminLogin).ApiKey = apiKey;
            await db.SaveChangesAsync();
        }
        var anonymous = server.CreateClient();

        var staff = await anonymous.PostAsync<Result<TokenResponse>>("api/InternalUser/PassThruAuthenticationCommand", new InternalPassThru { ApiKey = apiKey, Login = server.AdminLogin });
        var wrongKey = await anonymous.PostAsync<Result<TokenResponse>>("api/InternalUser/PassThruAuthenticationCommand", new InternalPassThru { ApiKey = "not-a-key", Login = server.AdminLogin });
        // The public passthrough takes the staff key together with the registrant id, not a public
        // account credential.
        var voter = await anonymous.PostAsync<Result<TokenResponse>>("api/ExternalUser/PassThruAuthenticationCommand", new ExternalPassThru { ApiKey = apiKey, RegistrantId = account.RegistrantId });

        Assert.Equal(server.AdminLogin, new JsonWebToken(staff.Data.Token).GetClaim(ClaimTypes.Email).Value);
        Assert.Equal("Invalid api key", Assert.Single(wrongKey.Messages));
        // The public token's NameIdentifier claim holds the public account id, the same claim
        // RegisterPublicAccountAsync parses.
        Assert.Equal(account.Id.ToString(), new JsonWebToken(voter.Data.Token).GetClaim(ClaimTypes.NameIdentifier).Value);
    }

    /// <summary>
    /// A public token is accepted only with the registrant id of its own account, and a staff
    /// endpoint refuses it.
    /// </summary>
    [Fact]
    public async Task A_public_token_signs_in_with_its_own_registrant_id_only()
    {
        var admin = await server.CreateAdminClientAsync();
        var account = await admin.RegisterPublicAccountAsync();
        var other = await admin.RegisterPublicAccountAsync();
        var anonymous = server.CreateClient();

        var own = await anonymous.PostAsync<Result<bool>>("api/ExternalUser/LoginWithTokenAndIdCommand", new LoginWithTokenAndIdCommand { Token = account.Token, RegistrantId = account.RegistrantId });
        // The other account is real, so the refusal comes from the mismatch and not from an
        // unknown id.
        var foreign = await anonymous.PostAsync<Result<bool>>("api/ExternalUser/LoginWithTokenAndIdCommand", new LoginWithTokenAndIdCommand { Token = account.Token, RegistrantId = other.RegistrantId });

        Assert.True(own.Succeeded && own.Data, string.Join("; ", own.Messages));
        Assert.Equal("Invalid registrant id", Assert.Single(foreign.Messages));

        // A staff endpoint takes no public token.
        var publicClient = server.CreateClient();
        publicClient.DefaultRequestHeaders.Authorization = new("Bearer", account.Token);
        // PostAsJsonAsync is used here because PostAsync would throw on the refusal.
        var staffCall = await publicClient.PostAsJsonAsync("api/MenuItems/GetMenuItemsByUserIdQuery", new { userId = account.Id, systemId = 1 });
        // Forbidden rather than Unauthorized: the token is accepted as a valid sign-in but does
        // not grant the staff endpoint.
        Assert.Equal(System.Net.HttpStatusCode.Forbidden, staffCall.StatusCode);
    }

    /// <summary>
    /// After the admin changes the email, a fresh client signs in with the new address and the
    /// unchanged password.
    /// </summary>
    [Fact]
    public async Task A_changed_email_address_is_the_new_sign_in()
    {
        var admin = await server.CreateAdminClientAsync();
        var account = await admin.RegisterPublicAccountAsync();
        var newEmail = $"{Guid.NewGuid():N}@public.test";

        var changed = await admin.PostAsync<Result<bool>>("api/ExternalUser/ChangeEmailAddressCommand", new ChangeEmailAddressCommand { Id = account.Id, NewEmailAddress = newEmail });

        Assert.True(changed.Succeeded && changed.Data, string.Join("; ", changed.Messages));
        Assert.True((await LoginAsync(server.CreateClient(), newEmail, account.Password)).Succeeded);
    }

    [Fact]
    public async Task The_external_user_queries_find_the_registered_account()
    {
        var admin = await server.CreateAdminClientAsync();
        // UniqueWord maps each hex character c to 'a' + c % 26, so the result is letters only; for
        // example, '0' (48) gives 48 % 26 = 22, which is 'w'.
        var (first, last) = (UniqueWord(), UniqueWord());
        var account = await admin.RegisterPublicAccountAsync(first, last);

        var byId = await admin.PostAsync<Result<GetExternalUserByIdResponse>>("api/ExternalUser/GetExternalUserByIdQuery", new GetExternalUserByIdQuery(account.Id));
        var byLogin = await admin.PostAsync<Result<GetExternalUserByLoginResponse>>("api/ExternalUser/GetExternalUserByLoginQuery", new GetExternalUserByLoginQuery(account.Email));
        var byRegistrant = await admin.PostAsync<Result<GetExternalUserByRegistrantIdResponse>>("api/ExternalUser/GetExternalUserByRegistrantIdQuery", new GetExternalUserByRegistrantIdQuery(account.RegistrantId));
        // The 0 in the list matches no account, so the result holds only this account.
        var byVoterIds = await admin.PostAsync<Result<List<GetExternalUsersByVoterIdsResponse>>>("api/ExternalUser/GetExternalUsersByVoterIdsQuery", new GetExternalUsersByVoterIdsQuery([account.RegistrantId, 0]));

        Assert.Equal((account.Email, first, last, account.RegistrantId, true), (byId.Data.Login, byId.Data.FirstName, byId.Data.LastName, byId.Data.RegistrantId, byId.Data.IsVerified));
        Assert.Equal(account.Id, byLogin.Data.PublicAccountId);
        Assert.Equal(account.Id, byRegistrant.Data.PublicAccountId);
        Assert.Equal(account.Id, Assert.Single(byVoterIds.Data).PublicAccountId);
        // A number, two words, an email and one word each take their own branch of the search.
        foreach (var term in new[] { account.RegistrantId.ToString(), $"{first} {last}", account.Email, last })
        {
            // Since the names and email are unique, Single shows each term finds this account and
            // nothing else.
            var found = await admin.PostAsync<Result<List<GetExternalUsersBySearchTermResponse>>>("api/ExternalUser/GetExternalUsersBySearchTermQuery", new GetExternalUsersBySearchTermQuery(term));
            Assert.Equal(account.Id, Assert.Single(found.Data).PublicAccountId);
        }
    }

    /// <summary>
    /// A phone-number setting is added, updated by its id, read back, found by its value and found
    /// through the account search.
    /// </summary>
    [Fact]
    public async Task A_phone_number_setting_is_added_updated_read_and_searched()
    {
        var admin = await server.CreateAdminClientAsync();
        var account = await admin.RegisterPublicAccountAsync();
        // The phone setting is looked up by its internal-name constant among the settings of
        // system id 1.
        var settings = await admin.PostAsync<Result<List<GetExternalSettingsResponse>>>("api/ExternalSettings/GetExternalSettingsBySystemIdQuery", new GetExternalSettingsBySystemIdQuery(1));
        var phone = settings.Data.Single(s => s.InternalName == PublicAccountSystemSettingConstants.PhoneNumberInternalName);
        // A random seven-digit number keeps the stored value distinct from other runs' values in
        // the shared database.
        var number = Random.Shared.Next(1000000, 9999999).ToString();

        // Id 0 adds a new setting, and the lookup by account then yields its id. Passing that id
        // in the next call updates the same row, so the account still has one setting.
        var added = await admin.PostAsync<Result>("api/ExternalUserSettings/AddUpdateExternalUserSettingsCommand", new AddUpdateExternalUserSettingsCommand(0, phone.Id, account.Id, null, "555", false));
        var ofAccount = await admin.PostAsync<Result<List<GetExternalUserSettingResponse>>>("api/ExternalUserSettings/GetExternalUserSettingsByPublicAccountIdQuery", new GetExternalUserSettingsByPublicAccountIdQuery(account.Id));
        var id = Assert.Single(ofAccount.Data).Id;
        var updated = await admin.PostAsync<Result>("api/ExternalUserSettings/AddUpdateExternalUserSettingsCommand", new AddUpdateExternalUserSettingsCommand(id, phone.Id, account.Id, null, $"555-{number}", false));
        var byId = await admin.PostAsync<Result<GetExternalUserSettingResponse>>("api/ExternalUserSettings/GetExternalUserSettingByIdQuery", new GetExternalUserSettingByIdQuery(id));
        // Only the number is sent, without the "555-" prefix, so the query is expected to match on
        // part of the stored value.
        var byValue = await admin.PostAsync<Result<List<GetExternalUserSettingResponse>>>("api/ExternalUserSettings/GetExternalUserSettingsByPublicAccountSystemSettingIdQuery", new GetExternalUserSettingsByPublicAccountSystemSettingIdQuery(phone.Id, number));
        var found = await admin.PostAsync<Result<List<GetExternalUsersBySearchTermResponse>>>("api/ExternalUser/GetExternalUsersBySearchTermQuery", new GetExternalUsersBySearchTermQuery($"555-{number}"));

        Assert.True(added.Succeeded && updated.Succeeded, string.Join("; ", added.Messages.Concat(updated.Messages)));
        // PublicAccountId is compared as a string here because this response type holds it as one.
        Assert.Equal(("phone_number", account.Id.ToString(), $"555-{number}"), (byId.Data.ExternalSettingInternalName, byId.Data.PublicAccountId, byId.Data.VarcharValue));
        Assert.Equal(id, Assert.Single(byValue.Data).Id);
        Assert.Equal(account.Id, Assert.Single(found.Data).PublicAccountId);
    }

    /// <summary>
    /// Because PostAsync throws on a failed status, bad credentials have to come back as a Result
    /// whose message the tests read.
    /// </summary>
    private static Task<Result<TokenResponse>> LoginAsync(HttpClient client, string email, string password) =>
        client.PostAsync<Result<TokenResponse>>("api/ExternalUser/LoginExternalUserCommand", new LoginExternalUserCommand { Username = email, Password = password });

    /// <summary>
    /// A name no other account of the test database has, of letters only, so it is one word.
    /// </summary>
    private static string UniqueWord() => new(Guid.NewGuid().ToString("N").Select(c => (char)('a' + c % 26)).ToArray());
}
