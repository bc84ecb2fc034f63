/*
 * Drives the permissions page through three steps: creating a permission, renaming it, and
 * renaming it to a name already taken. The search box narrows the table, so row counts do not
 * depend on other tests' data.
 */
using Bunit;
using SystemManagement.Tests.Server;
using PermissionsPage = SystemManagement.Client.Pages.Permissions.Permissions;

namespace SystemManagement.Tests.Client;

[Collection(ServerCollection.Name)]
public class PermissionsTests(ServerFixture server)
{
    private static readonly TimeSpan Wait = ClientContext.Wait;

    [Fact]
    public async Task The_permissions_page_adds_and_renames_a_permission_and_refuses_an_empty_name()
    {
        await using var context = await ClientContext.NewAdminAsync(server);
        var (page, dialogs) = await context.RenderWithSystemAsync<PermissionsPage>();
        // The search box is changed inside WaitForAssertion, so the step is retried until the page
        // has rendered it; four rows match this text.
        page.WaitForAssertion(() => page.Find("input[placeholder=Search]").Change("Roles Allow"), Wait);
        Assert.Equal(4, page.FindAll("tbody tr").Count);
        page.Find("input[placeholder=Search]").Change("Exports");

        dialogs.OpenDialog(page.Button("Create"));
        dialogs.Button("Save").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("Permission Name is required", dialogs.Markup), Wait);
        dialogs.Field("Permission Name").Change("Exports Allow View");
        dialogs.Button("Save").Click();
        page.WaitForAssertion(() => page.Row("Exports Allow View"), Wait);

        dialogs.OpenDialog(page.Row("Exports Allow View").QuerySelector("button[aria-label=edit]")!);
        Assert.Equal("Exports Allow View", dialogs.Field("Permission Name").GetAttribute("value"));
        dialogs.Field("Permission Name").Change("Exports Allow Print");
        dialogs.Button("Save").Click();
        // Exactly one row matches the search after the rename, so the old name is gone rather than
        // kept beside the new one.
        page.WaitForAssertion(() => Assert.Equal("Exports Allow Print", Assert.Single(page.FindAll("tbody tr")).TextContent.Trim()), Wait);

        dialogs.OpenDialog(page.Row("Exports Allow Print").QuerySelector("button[aria-label=edit]")!);
        // The save is refused with a snackbar because another permission already has this name.
        dialogs.Field("Permission Name").Change("Roles Allow View");
        dialogs.Button("Save").Click();
        dialogs.WaitForAssertion(() => Assert.Contains(context.Snackbar().ShownSnackbars, s => s.Message == "Permission with name already exists!"), Wait);
    }
}
