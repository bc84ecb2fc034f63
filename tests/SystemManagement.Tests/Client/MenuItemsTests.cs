/*
 * These tests sign in as the seeded admin and work on system 1, mixing page actions with direct
 * client service calls. The page is used for searching, the create and edit dialogs and the
 * preview, while the services create permissions and read saved items back with their generated
 * ids. Each test first adds a permission of its own, since every menu item saved here points at
 * one. The second test shows that the nav menu leaves out an item until the Administrator role
 * holds that item's permission.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using SystemManagement.Application.Features.MenuItems.Commands;
using SystemManagement.Application.Features.Permissions.Commands;
using SystemManagement.Application.Features.RolePermissions.Commands;
using SystemManagement.Client.Shared;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Tests.Server;
using MenuItemsPage = SystemManagement.Client.Pages.MenuItems.MenuItems;

namespace SystemManagement.Tests.Client;

[Collection(ServerCollection.Name)]
public class MenuItemsTests(ServerFixture server)
{
    /// <summary>
    /// This is the same 30-second limit the ClientContext helpers use.
    /// </summary>
    private static readonly TimeSpan Wait = ClientContext.Wait;

    /// <summary>
    /// The parent is saved with "No Parent" picked, and the child under it; the preview nests one
    /// in the other.
    /// </summary>
    [Fact]
    public async Task The_menu_items_page_filters_adds_and_edits_items_and_previews_the_menu_tree()
    {
        await using var context = await ClientContext.NewAdminAsync(server);
        var permissionId = await AddPermissionAsync(context, "Ledger Allow View");
        var menuItems = context.Services.GetRequiredService<IMenuItemService>();
        var (page, dialogs) = await context.RenderWithSystemAsync<MenuItemsPage>();
        // A seeded row with the /Permissions url appearing means the list has loaded.
        page.WaitForAssertion(() => page.Row("/Permissions"), Wait);
        page.Find("input[placeholder=Search]").Change("/Roles");
        // Searching for "/Roles" must leave exactly one row, the seeded Roles item, which shows
        // its permission's name.
        page.WaitForAssertion(() => Assert.Contains("Roles Allow View", Assert.Single(page.FindAll("tbody tr")).TextContent), Wait);

        dialogs.OpenDialog(page.Button("Create"));
        // The parent item gets an empty url.
        await FillAsync(dialogs, 0, "Ledger", "Book", permissionId, "");
        // A closed dialog means the save went through; a rejected save leaves the dialog open and
        // this wait times out.
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".mud-dialog")), Wait);
        // The parent's id is read back by its name through the service, so the child can point at
        // it.
        var parent = (await menuItems.GetBySystem(1)).Data.Single(m => m.InternalDisplayName == "Ledger");

        dialogs.OpenDialog(page.Button("Create"));
        await FillAsync(dialogs, parent.Id, "Ledger Entries", "List", permissionId, "/Ledger");
        page.Find("input[placeholder=Search]").Change("Ledger");
        // The search text "Ledger" matches both new items, so the table must hold exactly those
        // two rows.
        page.WaitForAssertion(() => Assert.Contains("Ledger Allow View", page.Row("Ledger Entries").TextContent), Wait);
        Assert.Equal(2, page.FindAll("tbody tr").Count);

        // OpenDialog waits for Save to be enabled, which means the item has loaded, so the url
        // field already holds the saved value.
        dialogs.OpenDialog(page.Row("Ledger Entries").QuerySelector("button[aria-label=edit]")!);
        Assert.Equal("/Ledger", dialogs.Field("Url Path").GetAttribute("value"));
        dialogs.Field("Tool Tip").Change("Every entry");
        dialogs.Button("Save").Click();
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".mud-dialog")), Wait);
        var child = (await menuItems.GetBySystem(1)).Data.Single(m => m.InternalDisplayName == "Ledger Entries");
        // One tuple assertion checks both things at once: the new tool tip read by id, and the
        // parent id read from the system's list.
        Assert.Equal(("Every entry", parent.Id), ((await menuItems.GetById(child.Id)).Data.ToolTip, child.ParentId));

        page.Button("Preview").Click();
        dialogs.WaitForAssertion(() =>
        {
            // A list item nested inside another list item is a child entry; exactly one must
            // exist, and it must be the new child.
            var nested = Assert.Single(dialogs.FindAll(".mud-list-item .mud-list-item"));
            Assert.Equal("Ledger Entries", nested.TextContent.Trim());
            // The search for the enclosing item starts from the child's parent element, so Closest
            // skips the child and finds the parent item, whose text begins with the parent's name.
            Assert.StartsWith("Ledger", nested.ParentElement!.Closest(".mud-list-item")!.TextContent.Trim());
        }, Wait);
    }

    [Fact]
    public async Task A_menu_item_shows_in_the_menu_only_once_the_users_role_holds_its_permission()
    {
        await using var context = await ClientContext.NewAdminAsync(server);
        var permissionId = await AddPermissionAsync(context, "Vault Allow View");
        // The item is saved straight through the service, before any role holds its permission.
        var saved = await context.Services.GetRequiredService<IMenuItemService>().Save(
            new AddUpdateMenuItemCommand(0, 1, "Vault", "Vault", null, permissionId, "/Vault", "Lock", "Vault", null));
        Assert.True(saved.Succeeded, string.Join("; ", saved.Messages));
        context.Render<MudPopoverProvider>();

        var before = context.Render<NavMenu>();
        // The test waits for "Roles" first so the menu has really loaded; otherwise a missing
        // "Vault" would prove nothing.
        before.WaitForAssertion(() => Assert.Contains("Roles", before.Markup), Wait);
        Assert.DoesNotContain("Vault", before.Markup);

        var administrator = (await context.Services.GetRequiredService<IRoleService>().GetBySystem(1)).Data.Single(r => r.Name == "Administrator");
        // This grants the new permission to the role named Administrator on system 1.
        await context.Services.GetRequiredService<IRolePermissionService>().Save(new SaveRolePermissionCommand(administrator.Id, permissionId, 0, true));
        // A fresh NavMenu is rendered after the grant and checked for the item.
        var after = context.Render<NavMenu>();
        after.WaitForAssertion(() => Assert.Contains("Vault", after.Markup), Wait);
    }

    private static async Task<int> AddPermissionAsync(BunitContext context, string name)
    {
        var permissions = context.Services.GetRequiredService<IPermissionsService>();
        var added = await permissions.AddUpdate(new AddUpdatePermissionCommand(0, name, 1, 0));
        Assert.True(added.Succeeded, string.Join("; ", added.Messages));
        // The new permission's id is found by its name in system 1's list.
        return (await permissions.GetBySystem(1)).Data.Single(p => p.Name == name).Id;
    }

    /// <summary>
    /// Fills the open menu item dialog, picking the parent and permission as their selects do, and
    /// saves it.
    /// </summary>
    private static async Task FillAsync(IRenderedComponent<MudDialogProvider> dialogs, int parentId, string name, string icon, int permissionId, string url)
    {
        // The dialog's two int? selects are the parent first, then the permission. Setting their
        // values through ValueChanged does what a pick would, without opening their popovers.
        var selects = dialogs.FindComponents<MudSelect<int?>>();
        await dialogs.InvokeAsync(() => selects[0].Instance.ValueChanged.InvokeAsync(parentId));
        await dialogs.InvokeAsync(() => selects[1].Instance.ValueChanged.InvokeAsync(permissionId));
        dialogs.Field("Internal Name").Change(name);
        dialogs.Field("External Name").Change(name);
        dialogs.Field("Icon Name").Change(icon);
        // The url is set even when it is empty, which is how the parent item is saved with no url.
        dialogs.Field("Url Path").Change(url);
        dialogs.Button("Save").Click();
    }
}
