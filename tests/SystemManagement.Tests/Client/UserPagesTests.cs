/*
 * Tests the staff user pages through bUnit against the running Server. Each test seeds its own
 * users or roles under tagged names through StaffAccounts and MediatR, signs a client in with a
 * token, and drives the page as a user would. It then checks the result both on screen and by
 * querying the Server directly. The popover provider is rendered before any page that has selects,
 * because their lists open in it. The helpers find switches, chips and list items by their trimmed
 * text, and wait for them when their content loads after the first render.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using SystemManagement.Application.Features.InternalUser;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Features.InternalUser.Queries;
using SystemManagement.Application.Features.Permissions.Queries;
using SystemManagement.Application.Features.Role.Commands;
using SystemManagement.Application.Features.Role.Queries;
using SystemManagement.Application.Features.RolePermissions.Commands;
using SystemManagement.Client.Components;
using SystemManagement.Client.Pages.Authentication;
using SystemManagement.Client.Pages.InternalUsers;
using SystemManagement.Client.Shared;
using SystemManagement.Tests.Server;

namespace SystemManagement.Tests.Client;

/// <summary>
/// The user pages (list, add, edit) and the layout's user card, rendered with bUnit on the real
/// services against the in-process Server.
/// </summary>
[Collection(ServerCollection.Name)]
public class UserPagesTests(ServerFixture server)
{
    /// <summary>
    /// The shared timeout for every WaitForAssertion and WaitForState in this class.
    /// </summary>
    private static readonly TimeSpan Wait = ClientContext.Wait;
    /// <summary>
    /// The password given to every account these tests sign in with.
    /// </summary>
    private const string Password = "Staff#Pass2024";

    [Fact]
    public async Task The_users_list_is_searched_and_sorted_on_the_server_for_a_user_with_only_the_users_permissions()
    {
        // The tag goes into names and emails, so searches and Single lookups match only this
        // test's rows.
        var tag = Tag();
        // A role with the Users page's view permission alone: the list must govern itself by it.
        var roleId = await RoleAsync($"Users Viewer {tag}", "Users Allow View");
        // Added out of alphabetical order, with the tag as last name and the viewer role, so the
        // server's sorting is what puts them in order.
        foreach (var first in new[] { "Bea", "Al", "Cal" })
            await StaffAccounts.AddAsync(server, $"{first.ToLowerInvariant()}.{tag}@example.org", first, tag, Password, roleId);
        // Signs in as Al, who holds only the viewer role.
        await using var context = ClientContext.SignedIn(server, await StaffAccounts.TokenAsync(server, $"al.{tag}@example.org", Password));
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        // The address is set before rendering, so the page starts at /Users.
        navigation.NavigateTo("/Users");
        context.Render<MudPopoverProvider>();

        var page = context.Render<Users>();
        // Waits for the first load so the search below starts from a rendered table.
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("tbody tr")), Wait);
        // The tag is in every email and last name, so the search finds exactly the three users.
        await page.Find("input[placeholder=Search]").ChangeAsync(new ChangeEventArgs { Value = tag });

        page.WaitForAssertion(() =>
        {
            // The default order is ascending by first name, and the caption counts the three
            // matches.
            Assert.Equal(["Al", "Bea", "Cal"], FirstNames(page));
            Assert.Equal("1-3 of 3", page.FindAll(".mud-table-pagination-caption").Last().TextContent.Trim());
        }, Wait);
        // One click on the First Name sort label turns the order to descending.
        await page.FindAll("th").Single(th => th.TextContent.Contains("First Name")).QuerySelector(".mud-table-sort-label")!.ClickAsync(new MouseEventArgs());
        page.WaitForAssertion(() => Assert.Equal(["Cal", "Bea", "Al"], FirstNames(page)), Wait);
        // Sorting must not change the address.
        Assert.EndsWith("/Users", navigation.Uri);
        // A user with only the view permission gets no Create button.
        Assert.DoesNotContain(page.FindAll("button"), b => b.TextContent.Contains("Create"));
    }

    [Fact]
    public async Task Page_two_of_a_search_shows_its_own_rows_and_a_new_search_starts_on_page_one()
    {
        var tag = Tag();
        // Twelve users, P01 to P12, so a page size of 10 leaves two rows for page two. They need
        // no password because they never sign in.
        for (var i = 1; i <= 12; i++)
        {
            var added = await StaffAccounts.SendAsync(server, new AddInternalUserCommand
            {
                Email = $"p{i:00}.{tag}@example.org", FirstName = $"P{i:00}", LastName = "Pager", OrganizationId = 1
            });
            Assert.True(added.Succeeded, string.Join("; ", added.Messages));
        }
        await using var context = ClientContext.SignedIn(server, await AdminTokenAsync());
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Users");
        context.Render<MudPopoverProvider>();
        var page = context.Render<Users>();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("tbody tr")), Wait);
        await page.Find("input[placeholder=Search]").ChangeAsync(new ChangeEventArgs { Value = tag });
        // 12 matches at 10 per page give "1-10 of 12".
        page.WaitForAssertion(() => Assert.Equal("1-10 of 12", Caption(page)), Wait);

        await page.Find("button[aria-label='Next page']").ClickAsync(new MouseEventArgs());
        // Page two holds only the remaining two rows, fetched from the server.
        page.WaitForAssertion(() => Assert.Equal(["P11", "P12"], FirstNames(page)), Wait);
        Assert.Equal("11-12 of 12", Caption(page));

        // The same users in capitals: a new search, which the database matches without regard to case.
        await page.Find("input[placeholder=Search]").ChangeAsync(new ChangeEventArgs { Value = tag.ToUpperInvariant() });
        // The new search goes back to page one, so the caption resets and P01 is the first row
        // again.
        page.WaitForAssertion(() =>
        {
            Assert.Equal("1-10 of 12", Caption(page));
            Assert.Equal("P01", FirstNames(page)[0]);
        }, Wait);
    }

    [Fact]
    public async Task Adding_a_user_refuses_a_blank_email_then_creates_the_account_with_its_role_and_mails_the_create_password_link()
    {
        var email = $"nia.{Tag()}@example.org";
        await using var context = ClientContext.SignedIn(server, await AdminTokenAsync());
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("/Users/Add");
        var popovers = context.Render<MudPopoverProvider>();
        var page = context.Render<AddUser>();
        // Waits for the instance's organisation and system list, so the pick below has systems to
        // choose from.
        page.WaitForState(() => page.Instance.Model.OrganizationId != 0 && page.Instance.Systems.Count > 0, Wait);

        await page.Field("First Name").ChangeAsync(new ChangeEventArgs { Value = "Nia" });
        await page.Field("Last Name").ChangeAsync(new ChangeEventArgs { Value = "Newcomer" });
        // Submitting without an email shows the required-field message.
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains("Email is required.", page.Markup), Wait);

        await page.Field("Email").ChangeAsync(new ChangeEventArgs { Value = email });
        // Choosing the system loads its roles. Chip waits for them before clicking.
        await PickAsync(page, popovers, "Select a System", "system-management");
        await Chip(page, "Administrator").ClickAsync(new MouseEventArgs());
        await page.Find("form").SubmitAsync();

        // A successful add navigates back to /Users.
        page.WaitForAssertion(() => Assert.EndsWith("/Users", navigation.Uri), Wait);
        var snackbar = context.Services.GetRequiredService<ISnackbar>();
        Assert.Contains(snackbar.ShownSnackbars, s => s.Message == "Create password email has been sent.");
        // Checks the saved account and its single role through the Server's own queries, not
        // through the page.
        var user = await StaffAccounts.SendAsync(server, new GetInternalUserByLoginQuery(email));
        Assert.Equal("Nia", user.Data.FirstName);
        var roles = await StaffAccounts.SendAsync(server, new GetUserRolesBySystemQuery(user.Data.InternalAccountId, 1));
        Assert.Equal("Administrator", Assert.Single(roles.Data).Name);
        // The mail is read from the Server's mail folder. Single on the recipient address picks
        // only this user's message.
        var mail = Directory.GetFiles(server.MailFolder).Select(File.ReadAllText).Single(text => text.Contains($"<{email}>"));
        Assert.Contains("Subject: Create Your Password", mail);
        // The mailed link carries type=1 and the reset id.
        Assert.Contains($"/ResetPassword?type=1&id=", mail);
    }

    [Fact]
    public async Task An_added_user_sets_a_password_on_the_mails_reset_page_and_signs_in_with_it()
    {
        var email = $"rae.{Tag()}@example.org";
        var added = await StaffAccounts.SendAsync(server, new AddInternalUserCommand { Email = email, FirstName = "Rae", LastName = "Reset", OrganizationId = 1 });
        Assert.True(added.Succeeded, string.Join("; ", added.Messages));
        // Sends the create-password mail, whose id MailedResetId then reads back.
        await StaffAccounts.SendAsync(server, new InternalSendResetPasswordEmailCommand(added.Data.Id, "http://localhost", true));
        await using var context = ClientContext.New(server);
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        // Builds the address as the mailed link does. The email is escaped with
        // Uri.EscapeDataString so its '@' survives the query string.
        navigation.NavigateTo($"/ResetPassword?type=1&id={server.MailedResetId(email)}&email={Uri.EscapeDataString(email)}");
        var page = context.Render<ResetPassword>();

        await page.Field("New Password").ChangeAsync(new ChangeEventArgs { Value = Password });
        // The repeat differs by a trailing "x", so only the match rule fails.
        await page.Field("Repeat Password").ChangeAsync(new ChangeEventArgs { Value = Password + "x" });
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains("Passwords must match.", page.Markup), Wait);
        // After the refusal the address stays on the reset page.
        Assert.Contains("/ResetPassword?", navigation.Uri);

        await page.Field("Repeat Password").ChangeAsync(new ChangeEventArgs { Value = Password });
        await page.Find("form").SubmitAsync();
        // A successful reset goes to /admin/login and shows "Password Reset".
        page.WaitForAssertion(() => Assert.EndsWith("/admin/login", navigation.Uri), Wait);
        Assert.Contains(context.Snackbar().ShownSnackbars, s => s.Message == "Password Reset");

        // The same context signs in. This account has no MFA, so sign-in lands on the site root.
        var login = ClientContext.SignIn(context, email, Password);
        login.WaitForAssertion(() => Assert.Equal("http://localhost/", navigation.Uri), Wait);
    }

    [Fact]
    public async Task Editing_a_user_saves_names_mfa_disabled_and_roles_and_the_list_shows_them()
    {
        var tag = Tag();
        var email = $"eve.{tag}@example.org";
        // Eve is added with role id 1, which the chip step below expects to see selected as
        // Administrator.
        var userId = await StaffAccounts.AddAsync(server, email, "Eve", "Editor", Password, 1);
        // A second role in system 1, named with the tag so its chip is unique.
        await StaffAccounts.SendAsync(server, new AddUpdateRoleCommand(0, $"Clerk {tag}", false, true, 1, 0));
        await using var context = ClientContext.SignedIn(server, await AdminTokenAsync());
        context.Services.GetRequiredService<NavigationManager>().NavigateTo($"/Users/{userId}");
        var popovers = context.Render<MudPopoverProvider>();
        // EditUser gets the user id and a bare MainLayout instance as its cascading value.
        var page = context.Render<EditUser>(p => p.Add(e => e.Id, userId).AddCascadingValue(new MainLayout()));
        // The First Name field holding "Eve" shows that the user has loaded.
        page.WaitForAssertion(() => Assert.Equal("Eve", page.Field("First Name").GetAttribute("value")), Wait);

        await page.Field("First Name").ChangeAsync(new ChangeEventArgs { Value = "Evelyn" });
        await Switch(page, "Enable Multifactor Authentication (MFA)").ChangeAsync(new ChangeEventArgs { Value = true });
        // This follows the MFA switch. PickAsync waits until the Mfa Service field can be found.
        await PickAsync(page, popovers, "Mfa Service", "Google Authenticator");
        await Switch(page, "Account Disabled").ChangeAsync(new ChangeEventArgs { Value = true });
        await PickAsync(page, popovers, "Select a System", "system-management");
        // The user's Administrator chip comes selected; it is swapped for the clerk's.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".mud-chip-selected"), c => c.TextContent.Trim() == "Administrator"), Wait);
        // Clicking the selected Administrator chip clears it, and the next click selects the
        // clerk's chip.
        await Chip(page, "Administrator").ClickAsync(new MouseEventArgs());
        await Chip(page, $"Clerk {tag}").ClickAsync(new MouseEventArgs());
        await page.Find("form").SubmitAsync();

        var snackbar = context.Services.GetRequiredService<ISnackbar>();
        page.WaitForAssertion(() => Assert.Contains(snackbar.ShownSnackbars, s => s.Message == "User Updated"), Wait);
        var saved = (await StaffAccounts.SendAsync(server, new GetInternalUserQuery(userId, true, string.Empty))).Data;
        // One tuple compares name, MFA flag, MFA type and disabled flag in a single assertion.
        Assert.Equal(("Evelyn", true, InternalUserMfaEnums.MfaTypes.GoogleAuthenticator, true), (saved.FirstName, saved.IsMfaEnabled, saved.MfaType, saved.IsAccountDisabled));
        var roles = await StaffAccounts.SendAsync(server, new GetUserRolesBySystemQuery(userId, 1));
        Assert.Equal($"Clerk {tag}", Assert.Single(roles.Data).Name);
        // The list query searches the tag on page 1 of size 10 with no sort, and must return only
        // Eve.
        var listed = Assert.Single((await StaffAccounts.SendAsync(server, new GetAllInternalUsersQuery(1, 10, tag, Array.Empty<string>()))).Data);
        Assert.True(listed.IsMfaEnabled && listed.IsAccountDisabled);
    }

    [Fact]
    public async Task The_user_card_shows_the_signed_in_user_and_flags_an_expired_password()
    {
        var email = $"cara.{Tag()}@example.org";
        var userId = await StaffAccounts.AddAsync(server, email, "Cara", "Cardholder", Password);
        await using var context = ClientContext.SignedIn(server, await StaffAccounts.TokenAsync(server, email, Password));

        var card = context.Render<UserCard>();
        card.WaitForAssertion(() => Assert.Contains("Cara Cardholder", card.Markup), Wait);
        Assert.Contains("State Office", card.Markup);
        Assert.DoesNotContain("Your password has expired.", card.Markup);

        // Sets the expiry to yesterday straight in the database, since no page does this.
        await StaffAccounts.WithDatabaseAsync(server, async database =>
            await database.InternalAccounts.Where(a => a.InternalAccountId == userId)
                .ExecuteUpdateAsync(a => a.SetProperty(x => x.PasswordExpirationDate, DateTime.UtcNow.AddDays(-1))));
        // A second card is rendered after the change; the first card is not checked again.
        var expired = context.Render<UserCard>();
        expired.WaitForAssertion(() => Assert.Contains("Your password has expired.", expired.Markup), Wait);
    }

    /// <summary>
    /// "t" plus the first 10 hex characters of a new Guid.
    /// </summary>
    private static string Tag() => "t" + Guid.NewGuid().ToString("N")[..10];

    /// <summary>
    /// The admin token is taken from the bearer header of the Server's admin HttpClient.
    /// </summary>
    private async Task<string> AdminTokenAsync() =>
        (await server.CreateAdminClientAsync()).DefaultRequestHeaders.Authorization!.Parameter!;

    /// <summary>
    /// A role of system 1 holding the one named permission; its id.
    /// </summary>
    private async Task<int> RoleAsync(string name, string permission)
    {
        // Adds the role, finds its id by name, then grants the one permission found by name;
        // Single fails if either name is not unique.
        Assert.True((await StaffAccounts.SendAsync(server, new AddUpdateRoleCommand(0, name, false, true, 1, 0))).Succeeded);
        var roleId = (await StaffAccounts.SendAsync(server, new GetRolesBySystemQuery(1))).Data.Single(r => r.Name == name).Id;
        var permissionId = (await StaffAccounts.SendAsync(server, new GetPermissionsBySystemQuery(1))).Data.Single(p => p.Name == permission).Id;
        Assert.True((await StaffAccounts.SendAsync(server, new SaveRolePermissionCommand(roleId, permissionId, 0, true))).Succeeded);
        return roleId;
    }

    /// <summary>
    /// Last is taken because the table may render more than one caption element.
    /// </summary>
    private static string Caption(IRenderedComponent<Users> page) =>
        page.FindAll(".mud-table-pagination-caption").Last().TextContent.Trim();

    /// <summary>
    /// The first cell of each row, the First Name column.
    /// </summary>
    private static string[] FirstNames(IRenderedComponent<Users> page) =>
        page.FindAll("tbody tr").Select(row => row.QuerySelector("td")!.TextContent.Trim()).ToArray();

    /// <summary>
    /// Single fails if two switches carry the same label.
    /// </summary>
    private static IElement Switch<T>(IRenderedComponent<T> page, string label) where T : IComponent =>
        page.FindAll(".mud-switch").Single(s => s.TextContent.Trim() == label).QuerySelector("input")!;

    /// <summary>
    /// The role's chip, once the chosen system's roles have loaded.
    /// </summary>
    private static IElement Chip<T>(IRenderedComponent<T> page, string text) where T : IComponent
    {
        // Waits until exactly one chip has the text, then finds it again so the click goes to the
        // element as last rendered.
        page.WaitForAssertion(() => Assert.Single(page.FindAll(".mud-chip"), c => c.TextContent.Trim() == text), Wait);
        return page.FindAll(".mud-chip").Single(c => c.TextContent.Trim() == text);
    }

    /// <summary>
    /// Opens the labelled select and clicks the item, as a user does; the list shows in the popover
    /// provider.
    /// </summary>
    private static async Task PickAsync<T>(IRenderedComponent<T> page, IRenderedComponent<MudPopoverProvider> popovers, string label, string item) where T : IComponent
    {
        // Waits for the labelled field, since some selects only appear after data or another
        // switch.
        page.WaitForAssertion(() => page.Field(label), Wait);
        await page.Field(label).ClickAsync(new MouseEventArgs());
        // Waits until the open popover lists the item, as the list renders only after the click.
        popovers.WaitForAssertion(() => Item(popovers, item), Wait);
        await Item(popovers, item).ClickAsync(new MouseEventArgs());
    }

    /// <summary>
    /// Looks only in open popovers, so items of closed selects are never matched.
    /// </summary>
    private static IElement Item(IRenderedComponent<MudPopoverProvider> popovers, string text) =>
        popovers.FindAll(".mud-popover-open .mud-list-item").Single(i => i.TextContent.Trim() == text);
}
