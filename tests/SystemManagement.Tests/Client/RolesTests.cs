/*
 * Drives the Roles page and its dialogs through bUnit on the shared server fixture. The first test
 * covers creating and editing a role. An empty name and a duplicate name are refused there, and
 * the row's True/False cell follows the dialog's checkbox. The second test switches one permission
 * of a new role on, then off. After each save it reopens the permissions dialog from the row's
 * edit button to see the stored state. The helpers wait for that dialog to load before reading it
 * and to close after saving.
 */
using AngleSharp.Html.Dom;
using Bunit;
using MudBlazor;
using SystemManagement.Tests.Server;
using RolesPage = SystemManagement.Client.Pages.Roles.Roles;

namespace SystemManagement.Tests.Client;

/// <summary>
/// The Roles page and its two dialogs, signed in as the seeded admin.
/// </summary>
[Collection(ServerCollection.Name)]
public class RolesTests(ServerFixture server)
{
    private static readonly TimeSpan Wait = ClientContext.Wait;

    [Fact]
    public async Task The_roles_page_adds_and_edits_a_role_and_refuses_an_empty_or_duplicate_name()
    {
        await using var context = await ClientContext.NewAdminAsync(server);
        var (page, dialogs) = await context.RenderWithSystemAsync<RolesPage>();
        page.WaitForAssertion(() => page.Row("Administrator"), Wait);

        dialogs.OpenDialog(page.Button("Create"));
        dialogs.Button("Save").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("Role name is required.", dialogs.Markup), Wait);
        dialogs.Field("Role Name").Change("Page Clerk");
        dialogs.Button("Save").Click();
        // A freshly created role shows True in its row; the later edit clears the checkbox and
        // expects False.
        page.WaitForAssertion(() => Assert.Contains("True", page.Row("Page Clerk").TextContent), Wait);

        // Reusing the name is refused with a snackbar while the dialog stays open, so Cancel is
        // needed to close it.
        dialogs.OpenDialog(page.Button("Create"));
        dialogs.Field("Role Name").Change("Page Clerk");
        dialogs.Button("Save").Click();
        dialogs.WaitForAssertion(() => Assert.Contains(context.Snackbar().ShownSnackbars, s => s.Message == "Role with name already exists!"), Wait);
        dialogs.Button("Cancel").Click();

        dialogs.OpenDialog(page.Row("Page Clerk").QuerySelector("button[aria-label=edit]")!);
        Assert.Equal("Page Clerk", dialogs.Field("Role Name").GetAttribute("value"));
        dialogs.Field("Role Name").Change("Page Head Clerk");
        // The dialog has a single checkbox, which is cleared here so the renamed row must read
        // False.
        dialogs.Find("input[type=checkbox]").Change(false);
        dialogs.Button("Save").Click();
        page.WaitForAssertion(() => Assert.Contains("False", page.Row("Page Head Clerk").TextContent), Wait);
    }

    /// <summary>
    /// Starts from Create, so the permissions dialog opens on the role the same click saved.
    /// </summary>
    [Fact]
    public async Task A_permission_switched_on_or_off_for_a_new_role_shows_so_when_the_dialog_is_opened_again()
    {
        await using var context = await ClientContext.NewAdminAsync(server);
        var (page, dialogs) = await context.RenderWithSystemAsync<RolesPage>();

        // The role is named but never saved with Save before Manage Permissions is clicked; the
        // later row check shows it was stored anyway.
        dialogs.OpenDialog(page.Button("Create"));
        dialogs.Field("Role Name").Change("Page Reviewer");
        OpenPermissions(dialogs);
        Assert.False(Granted(dialogs, "Menu Allow Create"));
        SwitchAndSave(dialogs, "Menu Allow Create", true);

        page.WaitForAssertion(() => page.Row("Page Reviewer"), Wait);
        // Each reopen goes through the role's edit dialog, since saving permissions closes every
        // dialog.
        dialogs.OpenDialog(page.Row("Page Reviewer").QuerySelector("button[aria-label=edit]")!);
        OpenPermissions(dialogs);
        Assert.True(Granted(dialogs, "Menu Allow Create"));
        SwitchAndSave(dialogs, "Menu Allow Create", false);

        dialogs.OpenDialog(page.Row("Page Reviewer").QuerySelector("button[aria-label=edit]")!);
        OpenPermissions(dialogs);
        Assert.False(Granted(dialogs, "Menu Allow Create"));
    }

    /// <summary>
    /// A header naming the role and an enabled Save together show the permissions have loaded. The
    /// role name is fixed to the one the second test creates.
    /// </summary>
    private static void OpenPermissions(IRenderedComponent<MudDialogProvider> dialogs)
    {
        dialogs.Button("Manage Permissions").Click();
        dialogs.WaitForAssertion(() =>
        {
            Assert.Contains("Role: Page Reviewer", dialogs.Markup);
            Assert.False(dialogs.Button("Save").HasAttribute("disabled"));
        }, Wait);
    }

    /// <summary>
    /// Reads the checked state of the first input in the row whose text matches the permission
    /// name.
    /// </summary>
    private static bool Granted(IRenderedComponent<MudDialogProvider> dialogs, string permission) =>
        ((IHtmlInputElement)dialogs.Row(permission).QuerySelector("input")!).IsChecked;

    private static void SwitchAndSave(IRenderedComponent<MudDialogProvider> dialogs, string permission, bool on)
    {
        dialogs.Row(permission).QuerySelector("input")!.Change(on);
        dialogs.Button("Save").Click();
        // Saving must close all dialogs before the next step; otherwise the next OpenDialog would
        // find a stale one.
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".mud-dialog")), Wait);
    }
}
