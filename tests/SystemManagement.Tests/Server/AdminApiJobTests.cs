/*
 * Calls staff, permission, system, image, tracking and lookup endpoints over HTTP on the shared
 * server fixture. Each test uses a new client that carries the admin's token and asserts on the
 * Result wrapper's Data, Succeeded and Messages. All tests share one server and database, so any
 * names or emails they add are built from a new Guid and do not clash between tests or between
 * runs. The helpers at the end look up the admin's account id, add a staff user and add an enabled
 * system setting. Each helper asserts its own success, so a failed setup shows the server's
 * messages instead of a later null.
 */
using Microsoft.Extensions.DependencyInjection;
using SystemManagement.Application.Features.ExternalSettings.Commands;
using SystemManagement.Application.Features.Images.Commands;
using SystemManagement.Application.Features.InternalSettings.Commands;
using SystemManagement.Application.Features.Images.Queries;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Features.InternalUser.Queries;
using SystemManagement.Application.Features.Links.Queries;
using SystemManagement.Application.Features.Permissions.Queries;
using SystemManagement.Application.Features.Role.Queries;
using SystemManagement.Application.Features.System.Queries;
using SystemManagement.Application.Features.SystemSettings;
using SystemManagement.Application.Features.SystemSettings.Commands;
using SystemManagement.Application.Features.StubElections.Commands;
using SystemManagement.Application.Features.SystemValues.Queries;
using SystemManagement.Application.Features.Tracking.Queries;
using SystemManagement.Application.Features.ValueCategories.Commands;
using SystemManagement.Application.Features.ValueCategories.Queries;
using SystemManagement.Application.Requests;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Responses.Images;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Application.Responses.Role;
using SystemManagement.Application.Responses.RolePermissions;
using SystemManagement.Application.Responses.System;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.Application.Responses.SystemValues;
using SystemManagement.Application.Responses.Tracking;
using SystemManagement.Application.Responses.ValueCategories;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Contexts;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Tests.Server;

/// <summary>
/// The staff, permission, system and lookup API jobs that no page calls, each through its
/// endpoint with the seeded admin's token.
/// </summary>
[Collection(ServerCollection.Name)]
public class AdminApiJobTests(ServerFixture server)
{
    [Fact]
    public async Task Internal_and_public_settings_and_stub_elections_without_their_names_are_refused()
    {
        var admin = await server.CreateAdminClientAsync();

        // Each command leaves one name blank. The asserts below expect the matching required-name
        // message to be the only message returned.
        var internalSetting = await admin.PostAsync<Result>("api/InternalSettings/AddUpdateInternalSettingsCommand",
            new AddUpdateInternalSettingsCommand(0, "", "Nameless", 1, null, true, true, null));
        var publicSetting = await admin.PostAsync<Result>("api/ExternalSettings/AddUpdateExternalSettingsCommand",
            new AddUpdateExternalSettingsCommand(0, "nameless", "", 1, null, true, true, null));
        var election = await admin.PostAsync<Result>("api/StubElections/AddUpdateStubsElectionsCommand",
            new AddUpdateStubsElectionsCommand(0, 1, "", "General", DateTime.Today, 0, DateTime.Today, DateTime.Today));

        // Exact list equality also fails if any other validation message comes back alongside the
        // expected one.
        Assert.Equal(["Internal setting name is required."], internalSetting.Messages);
        Assert.Equal(["External setting name is required."], publicSetting.Messages);
        Assert.Equal(["Election name is required."], election.Messages);
    }

    [Fact]
    public async Task A_new_staff_user_is_found_by_login_and_signs_in_after_a_password_reset()
    {
        var admin = await server.CreateAdminClientAsync();
        var (id, email) = await AddStaffUserAsync(admin);
        var anonymous = server.CreateClient();

        // A known login returns the user as added by AddStaffUserAsync, including the first name
        // "Sam". An unknown login returns a single message and no user.
        var found = await admin.PostAsync<Result<GetInternalUserByLoginResponse>>("api/InternalUser/GetInternalUserByLoginQuery", new GetInternalUserByLoginQuery(email));
        var unknown = await admin.PostAsync<Result<GetInternalUserByLoginResponse>>("api/InternalUser/GetInternalUserByLoginQuery", new GetInternalUserByLoginQuery("nobody@staff.test"));
        // This goes through the anonymous client with a wrong password. Setting the bypass field
        // must still end in "Invalid Credentials.".
        var bypass = await anonymous.PostAsync<Result<TokenResponse>>("api/InternalUser/LoginInternalUserCommand", new { username = email, password = "wrong", otp = "1", resetInternalPasswordBypass = "1" });
        // Asking for the reset email is what lets the fixture's MailedResetId return the id sent
        // to this address.
        await anonymous.PostAsync<Result<bool>>("api/InternalUser/InternalSendResetPasswordEmailCommand", new { id, website = "http://localhost", isUserCreation = false });
        // The requests differ only in the reset id, so each outcome below depends on that id
        // alone.
        ResetInternalUserPasswordCommand Reset(string resetId) => new(new ResetPasswordRequest { Email = email, Id = resetId, NewPassword = "Staff#1234", ConfirmPassword = "Staff#1234", PasswordExpirationTime = 90 });
        // A fresh Guid was never mailed, so it is refused as an invalid link.
        var unmailed = await anonymous.PostAsync<Result>("api/InternalUser/ResetInternalUserPasswordCommand", Reset(Guid.NewGuid().ToString()));
        var reset = await anonymous.PostAsync<Result>("api/InternalUser/ResetInternalUserPasswordCommand", Reset(server.MailedResetId(email)));
        // A second reset, using the id read from the mail again after the first reset succeeded,
        // is refused as well (see the assert on again).
        var again = await anonymous.PostAsync<Result>("api/InternalUser/ResetInternalUserPasswordCommand", Reset(server.MailedResetId(email)));
        // Signing in with the new password proves that the reset was stored.
        var login = await anonymous.PostAsync<Result<TokenResponse>>("api/InternalUser/LoginInternalUserCommand", new LoginInternalUserCommand { Username = email, Password = "Staff#1234" });

        Assert.Equal((email, "Sam"), (found.Data.Login, found.Data.FirstName));
        Assert.Equal("Invalid internal login", Assert.Single(unknown.Messages));
        Assert.Equal(["Invalid Credentials."], bypass.Messages);
        Assert.Equal(["Invalid reset link"], unmailed.Messages);
        Assert.True(reset.Succeeded, string.Join("; ", reset.Messages));
        Assert.Equal(["Invalid reset link"], again.Messages);
        Assert.True(login.Succeeded, string.Join("; ", login.Messages));
    }

    [Fact]
    public async Task A_staff_token_signs_in_with_its_own_email_only()
    {
        var admin = await server.CreateAdminClientAsync();
        // The bearer token that the fixture put on the admin client is reused as the token under
        // test.
        var token = admin.DefaultRequestHeaders.Authorization!.Parameter;
        // The staff user exists only so that there is a real email that does not belong to the
        // token.
        var (_, otherEmail) = await AddStaffUserAsync(admin);
        var anonymous = server.CreateClient();

        var own = await anonymous.PostAsync<Result<bool>>("api/InternalUser/LoginWithTokenAndEmailCommand", new LoginWithTokenAndEmailCommand { Token = token, Email = server.AdminLogin });
        var other = await anonymous.PostAsync<Result<bool>>("api/InternalUser/LoginWithTokenAndEmailCommand", new LoginWithTokenAndEmailCommand { Token = token, Email = otherEmail });

        Assert.True(own.Succeeded && own.Data, string.Join("; ", own.Messages));
        Assert.Equal("Invalid account", Assert.Single(other.Messages));
    }

    [Fact]
    public async Task The_settings_permission_follows_the_configured_permission_ids()
    {
        var admin = await server.CreateAdminClientAsync();
        var adminId = await AdminIdAsync(admin);
        var (withoutRoles, _) = await AddStaffUserAsync(admin);

        // The anonymous object's property names become the JSON body fields userId, location and
        // type.
        Task<Result<bool>> Ask(int userId, string location, string type) =>
            admin.PostAsync<Result<bool>>("api/Permissions/GetSettingsPermissionQuery", new { userId, location, type });

        // The Administrator role holds permissions 25 and 27 of system 1, which appsettings.json
        // names for Settings View and Manage.
        Assert.True((await Ask(adminId, "Settings", "View")).Data);
        // The lower-case "settings" is also accepted, so this location is matched without regard
        // to case.
        Assert.True((await Ask(adminId, "settings", "Manage")).Data);
        // A user in no role gets false, not an error.
        Assert.False((await Ask(withoutRoles, "Settings", "View")).Data);
        // "Public" is accepted as a location, but the admin's role does not grant it, so the
        // answer is false.
        Assert.False((await Ask(adminId, "Public", "View")).Data);
        // A location outside the known set returns a message instead of a bool.
        Assert.Equal("An invalid location was detected.", Assert.Single((await Ask(adminId, "Nowhere", "View")).Messages));
    }

    [Fact]
    public async Task The_norbenor_url_is_the_enabled_system_setting_of_that_name()
    {
        var admin = await server.CreateAdminClientAsync();
        // The Guid suffix makes the setting name new on every run, so it cannot collide with an
        // earlier setting of the same name.
        var name = $"norbenor_url_{Guid.NewGuid():N}";
        await AddSettingAsync(admin, name, SystemSettingsEnums.DataTypes.Varchar, "https://norbenor.test/voter");

        // The lookup is by system internal name plus setting name. The value comes back in
        // VarcharValue because the setting was added with the Varchar data type.
        var url = await admin.PostAsync<Result<GetSettingsResponse>>("api/Links/GetNorbeNorUrlQuery", new GetNorbeNorUrlQuery("system-management", name));
        var unknown = await admin.PostAsync<Result<GetSettingsResponse>>("api/Links/GetNorbeNorUrlQuery", new GetNorbeNorUrlQuery("system-management", "no_such_setting"));

        Assert.Equal("https://norbenor.test/voter", url.Data.VarcharValue);
        Assert.Equal("Unable to find 'no_such_setting' system setting.", Assert.Single(unknown.Messages));
    }

    [Fact]
    public async Task A_saved_icon_is_read_back_by_its_path()
    {
        var admin = await server.CreateAdminClientAsync();
        // Sixteen random bytes stand in for the image, so the byte-for-byte comparison below
        // cannot pass by chance.
        var image = Guid.NewGuid().ToByteArray();
        // A setting named apple_touch_icon is added first. The path read back below uses that name
        // as its middle segment.
        await AddSettingAsync(admin, "apple_touch_icon", SystemSettingsEnums.DataTypes.Varchar, string.Empty);
        var saved = await admin.PostAsync<Result<bool>>("api/Images/SaveSystemImageCommand", new SaveSystemImageCommand
        {
            SystemId = 1,
            ImageType = SystemSettingsEnums.DataTypes.AppleTouchIcon,
            ImagePath = "system/icon/path-test.png",
            ImageData = image,
            ReplaceIfExists = true
        });
        Assert.True(saved.Succeeded && saved.Data, string.Join("; ", saved.Messages));

        // The path has three parts: system internal name, setting name and file name. Only the
        // file name matches the ImagePath that was saved.
        var read = await admin.PostAsync<Result<GetImageResponse>>("api/Images/GetImageByPathQuery", new GetImageByPathQuery("system-management/apple_touch_icon/path-test.png"));
        // A path with only two parts is refused with "Invalid image path.".
        var twoParts = await admin.PostAsync<Result<GetImageResponse>>("api/Images/GetImageByPathQuery", new GetImageByPathQuery("system-management/path-test.png"));

        Assert.Equal("path-test.png", read.Data.ImageName);
        Assert.Equal(image, read.Data.ImageData);
        Assert.Equal("Invalid image path.", Assert.Single(twoParts.Messages));
    }

    [Fact]
    public async Task A_value_category_is_found_by_internal_name_and_lists_its_values()
    {
        var admin = await server.CreateAdminClientAsync();
        var name = $"party_{Guid.NewGuid():N}";
        // The category belongs to system 1 and uses value type 1. The assert below expects that
        // type's internal text to be "varchar".
        var added = await admin.PostAsync<Result>("api/ValueCategories/AddUpdateValueCategoryCommand", new AddUpdateValueCategoryCommand(0, name, "Party", true, 1, 1, null));
        Assert.True(added.Succeeded, string.Join("; ", added.Messages));

        var category = await admin.PostAsync<Result<GetValueCategoriesResponse>>("api/ValueCategories/GetValueCategoryByInternalNameQuery", new GetValueCategoryByInternalNameQuery(name));
        // No request of the Application adds system values, so they are written straight to the
        // database.
        using (var scope = server.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<SystemManagementContext>();
            db.SystemValues.AddRange(
                new SystemValue { FkSystemValueSystemValueCategoryId = category.Data.Id, InternalName = "green", ExternalName = "Green", VarcharValue = "G", IsValueEnabled = true },
                new SystemValue { FkSystemValueSystemValueCategoryId = category.Data.Id, InternalName = "blue", ExternalName = "Blue", VarcharValue = "B", IsValueEnabled = true });
            await db.SaveChangesAsync();
        }
        var values = await admin.PostAsync<Result<List<GetSystemValuesByCategoryIdResponse>>>("api/SystemValues/GetSystemValuesByCategoryIdQuery", new GetSystemValuesByCategoryIdQuery(category.Data.Id));

        Assert.Equal(("Party", "varchar"), (category.Data.ExternalName, category.Data.ValueTypeInternalText));
        // The values are sorted before comparing, because the order the query returns them in is
        // not part of the assertion.
        Assert.Equal(new[] { "blue", "green" }, values.Data.Select(v => v.InternalName).Order());
    }

    [Fact]
    public async Task Tracking_is_made_once_for_a_public_and_for_a_staff_account()
    {
        var admin = await server.CreateAdminClientAsync();
        // The public account comes from the fixture's registration helper. The staff account comes
        // from AddStaffUserAsync.
        var account = await admin.RegisterPublicAccountAsync();
        var (staffId, _) = await AddStaffUserAsync(admin);

        var external = await admin.PostAsync<Result<GetTrackingByExternalAccountIdResponse>>("api/Tracking/GetTrackingByExternalAccountIdQuery", new GetTrackingByExternalAccountIdQuery(account.Id));
        // The second call must return the same tracking id as the first, so the first call creates
        // the record and the repeat finds it instead of adding another.
        var externalAgain = await admin.PostAsync<Result<GetTrackingByExternalAccountIdResponse>>("api/Tracking/GetTrackingByExternalAccountIdQuery", new GetTrackingByExternalAccountIdQuery(account.Id));
        var internalTracking = await admin.PostAsync<Result<GetTrackingByInternalAccountIdResponse>>("api/Tracking/GetTrackingByInternalAccountIdQuery", new GetTrackingByInternalAccountIdQuery(staffId));
        var internalAgain = await admin.PostAsync<Result<GetTrackingByInternalAccountIdResponse>>("api/Tracking/GetTrackingByInternalAccountIdQuery", new GetTrackingByInternalAccountIdQuery(staffId));
        // No account has id int.MaxValue, so the external lookup returns a message.
        var unknown = await admin.PostAsync<Result<GetTrackingByExternalAccountIdResponse>>("api/Tracking/GetTrackingByExternalAccountIdQuery", new GetTrackingByExternalAccountIdQuery(int.MaxValue));

        Assert.Equal((account.Id, external.Data.Id), (externalAgain.Data.PublicAccountId!.Value, externalAgain.Data.Id));
        Assert.Equal((staffId, internalTracking.Data.Id), (internalAgain.Data.InternalAccountId!.Value, internalAgain.Data.Id));
        Assert.Equal("Unable to find the external user data.", Assert.Single(unknown.Messages));
    }

    [Fact]
    public async Task The_role_and_permission_queries_show_the_administrators_permissions()
    {
        var admin = await server.CreateAdminClientAsync();
        var adminId = await AdminIdAsync(admin);
        var (withoutRoles, _) = await AddStaffUserAsync(admin);

        // An empty object is posted as the body for queries that take no arguments.
        var roles = await admin.PostAsync<Result<List<GetAllRolesResponse>>>("api/Role/GetAllRolesQuery", new { });
        var administrator = roles.Data.Single(r => r.Name == "Administrator");
        var rolePermissions = await admin.PostAsync<Result<List<GetRolePermissionResponse>>>("api/Role/GetRolePermissionsQuery", new GetRolePermissionsQuery(administrator.Id));
        var all = await admin.PostAsync<Result<List<GetAllPermissionsResponse>>>("api/Permissions/GetAllPermissionsQuery", new { });
        var ofAdmin = await admin.PostAsync<Result<List<GetPermissionByIdResponse>>>("api/Permissions/GetPermissionsByInternalUserIdQuery", new GetPermissionsByInternalUserIdQuery(adminId, 1));
        var ofNobody = await admin.PostAsync<Result<List<GetPermissionByIdResponse>>>("api/Permissions/GetPermissionsByInternalUserIdQuery", new GetPermissionsByInternalUserIdQuery(withoutRoles, 1));

        // The permission is found by name, so the asserts do not depend on its seeded id.
        var usersView = all.Data.Single(p => p.Name == "Users Allow View");
        Assert.Contains(rolePermissions.Data, rp => rp.RoleId == administrator.Id && rp.PermissionId == usersView.Id);
        Assert.Contains(ofAdmin.Data, p => p.Id == usersView.Id && p.Name == "Users Allow View");
        // A user in no role gets a message rather than an empty list.
        Assert.Equal("No permissions found for the user", Assert.Single(ofNobody.Messages));
    }

    [Fact]
    public async Task The_system_queries_find_the_seeded_system()
    {
        var admin = await server.CreateAdminClientAsync();

        var all = await admin.PostAsync<Result<List<GetAllSystemsResponse>>>("api/System/GetAllSystemsQuery", new { });
        var byId = await admin.PostAsync<Result<GetAllSystemsResponse>>("api/System/GetSystemByIdQuery", new GetSystemByIdQuery(1));
        var byName = await admin.PostAsync<Result<GetAllSystemsResponse>>("api/System/GetSystemByInternalNameQuery", new GetSystemByInternalNameQuery("system-management"));
        // Only the failure flag is checked for an unknown id; no message text is asserted.
        var unknown = await admin.PostAsync<Result<GetAllSystemsResponse>>("api/System/GetSystemByIdQuery", new GetSystemByIdQuery(int.MaxValue));

        Assert.Contains(all.Data, s => s.Id == 1 && s.Name == "system-management");
        Assert.Equal((1, "System Management"), (byId.Data.Id, byId.Data.PublicName));
        Assert.Equal(1, byName.Data.Id);
        Assert.False(unknown.Succeeded);
    }

    /// <summary>
    /// Looks the admin up by the fixture's login and returns InternalAccountId. The tests pass that
    /// value as a user id in the same way as the Id returned by AddStaffUserAsync.
    /// </summary>
    private async Task<int> AdminIdAsync(HttpClient admin) =>
        (await admin.PostAsync<Result<GetInternalUserByLoginResponse>>("api/InternalUser/GetInternalUserByLoginQuery", new GetInternalUserByLoginQuery(server.AdminLogin))).Data.InternalAccountId;

    /// <summary>
    /// A staff user in no role, added through the add-user endpoint.
    /// </summary>
    private static async Task<(int Id, string Email)> AddStaffUserAsync(HttpClient admin)
    {
        // A new Guid makes each added user's email unique in the shared database.
        var email = $"{Guid.NewGuid():N}@staff.test";
        var added = await admin.PostAsync<Result<GetInternalUserResponse>>("api/InternalUser/AddInternalUserCommand",
            new AddInternalUserCommand { Email = email, FirstName = "Sam", LastName = "Staff", OrganizationId = 1 });
        // A failed add is reported here with the server's messages, not later as a null Data.
        Assert.True(added.Succeeded, string.Join("; ", added.Messages));
        return (added.Data.Id, email);
    }

    private static async Task AddSettingAsync(HttpClient admin, string internalName, SystemSettingsEnums.DataTypes type, string value)
    {
        // The internal name is used for both names. The setting belongs to system 1, is enabled,
        // and has an empty string and an empty list in its last two arguments.
        var added = await admin.PostAsync<Result>("api/SystemSettings/AddUpdateSettingsCommand",
            new AddUpdateSettingsCommand(0, internalName, internalName, 1, type, value, true, null, string.Empty, []));
        Assert.True(added.Succeeded, string.Join("; ", added.Messages));
    }
}
