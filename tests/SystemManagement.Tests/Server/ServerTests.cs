/*
 * Drives the running API over HTTP through clients from the shared server fixture. One test checks
 * that a permissions route refuses a call without a token and answers the seeded admin, one asks
 * for a reset-password mail and reads it from the fixture's mail folder, and one stores an image
 * for system 1 and reads it back. The collection gives every test the same fixture, so they share
 * one database and one mail folder. Most calls go through PostAsync, which fails the test on a
 * non-success status before the body is read.
 */
using System.Net;
using System.Net.Http.Json;
using SystemManagement.Application.Features.Images.Commands;
using SystemManagement.Application.Features.Images.Queries;
using SystemManagement.Application.Features.InternalUser.Queries;
using SystemManagement.Application.Features.SystemSettings;
using SystemManagement.Application.Features.SystemSettings.Commands;
using SystemManagement.Application.Responses.Images;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Tests.Server;

/// <summary>
/// The API as the program joins it: token checks, the reset-password mail and system images.
/// </summary>
[Collection(ServerCollection.Name)]
public class ServerTests(ServerFixture server)
{
    [Fact]
    public async Task An_endpoint_for_users_refuses_a_call_without_a_token_and_answers_the_admin()
    {
        // The anonymous call skips PostAsync because its 401 would throw there instead of reaching
        // the assertion.
        var anonymous = await server.CreateClient().PostAsJsonAsync("api/Permissions/GetAllPermissionsQuery", new { });
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);

        var result = await PostAsync<Result<List<GetAllPermissionsResponse>>>(await server.CreateAdminClientAsync(), "api/Permissions/GetAllPermissionsQuery", new { });
        Assert.True(result.Succeeded);
        Assert.NotEmpty(result.Data);
    }

    [Fact]
    public async Task The_reset_password_command_leaves_a_mail_with_the_link_for_the_user()
    {
        var user = await PostAsync<Result<GetInternalUserByLoginResponse>>(await server.CreateAdminClientAsync(),
            "api/InternalUser/GetInternalUserByLoginQuery", new GetInternalUserByLoginQuery(server.AdminLogin));
        // A fresh GUID makes this run's link unique, so the lookup below finds only this mail
        // among any others in the shared folder.
        var website = $"http://reset.test/{Guid.NewGuid():N}";

        // The route is called without a token, and the test expects it to succeed.
        var sent = await PostAsync<Result<bool>>(server.CreateClient(), "api/InternalUser/InternalSendResetPasswordEmailCommand",
            new { id = user.Data.InternalAccountId, website, isUserCreation = false });

        Assert.True(sent.Succeeded && sent.Data, string.Join("; ", sent.Messages));
        // Single fails when no file, or more than one, holds this link.
        var mail = Directory.GetFiles(server.MailFolder).Select(File.ReadAllText).Single(text => text.Contains(website));
        // The mail must have exactly one "To:" line, and it must name the admin login.
        Assert.Contains(server.AdminLogin, mail.Split('\n').Single(line => line.StartsWith("To:")));
        Assert.Contains($"{website}/ResetPassword?type=1&id=", mail);
    }

    [Fact]
    public async Task A_saved_system_image_comes_back_with_the_same_bytes()
    {
        var admin = await server.CreateAdminClientAsync();
        // Sixteen random bytes, so matching data cannot come from an earlier run.
        var image = Guid.NewGuid().ToByteArray();
        // The seed gives system 1 no image settings, so the background image's setting comes first.
        var setting = await PostAsync<Result>(admin, "api/SystemSettings/AddUpdateSettingsCommand", new AddUpdateSettingsCommand(
            0, "background_image", "Background Image", 1, SystemSettingsEnums.DataTypes.Varchar, string.Empty, true, null, string.Empty, []));
        Assert.True(setting.Succeeded, string.Join("; ", setting.Messages));

        var saved = await PostAsync<Result<bool>>(admin, "api/Images/SaveSystemImageCommand", new SaveSystemImageCommand
        {
            SystemId = 1,
            ImageType = SystemSettingsEnums.DataTypes.BackgroundImage,
            ImagePath = "system/background/web-test.png",
            ImageData = image,
            ReplaceIfExists = true
        });
        Assert.True(saved.Succeeded && saved.Data, string.Join("; ", saved.Messages));

        var read = await PostAsync<Result<GetImageResponse>>(admin, "api/Images/GetImageBySystemIdQuery",
            new GetImageBySystemIdQuery(1, SystemSettingsEnums.DataTypes.BackgroundImage));
        Assert.True(read.Succeeded, string.Join("; ", read.Messages));
        // The name read back is the last segment of the saved path
        // "system/background/web-test.png".
        Assert.Equal("web-test.png", read.Data.ImageName);
        Assert.Equal(image, read.Data.ImageData);
    }

    private static async Task<T> PostAsync<T>(HttpClient client, string route, object body)
    {
        var response = await client.PostAsJsonAsync(route, body);
        // A non-2xx answer throws here, so the failure shows the status rather than a body that
        // cannot be parsed.
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }
}
