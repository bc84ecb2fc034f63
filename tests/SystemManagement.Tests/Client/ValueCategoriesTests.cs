/*
 * Drives the value categories page through bUnit as the admin on the shared server fixture,
 * creating, editing and refreshing a category and reading each table row back as flattened text.
 * Dialogs render in their own root, so dialog fields and buttons are looked up on dialogs while
 * rows are looked up on page. Each step waits up to the shared Wait for the page's async re-render
 * before asserting.
 */
using Bunit;
using MudBlazor;
using Microsoft.Extensions.DependencyInjection;
using SystemManagement.Application.Features.ValueCategories.Commands;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Tests.Server;
using ValueCategoriesPage = SystemManagement.Client.Pages.ValueCategories.ValueCategories;

namespace SystemManagement.Tests.Client;

[Collection(ServerCollection.Name)]
public class ValueCategoriesTests(ServerFixture server)
{
    private static readonly TimeSpan Wait = ClientContext.Wait;

    [Fact]
    public async Task The_value_categories_page_adds_and_edits_a_category_and_refuses_empty_names()
    {
        await using var context = await ClientContext.NewAdminAsync(server);
        // The value types are read up front so that the edit step can choose the one whose display
        // name starts with "Number" by its id, and so that the out-of-band save below can use the
        // first type's id.
        var types = (await context.Services.GetRequiredService<IValueTypeService>().GetAll()).Data;
        var (page, dialogs) = await context.RenderWithSystemAsync<ValueCategoriesPage>();
        page.WaitForAssertion(() => page.Button("Create"), Wait);

        // Saving the empty form must show both required-name messages in the dialog. The same
        // dialog is then filled and saved again.
        dialogs.OpenDialog(page.Button("Create"));
        dialogs.Button("Save").Click();
        dialogs.WaitForAssertion(() =>
        {
            Assert.Contains("External category name is required.", dialogs.Markup);
            Assert.Contains("Internal category name is required.", dialogs.Markup);
        }, Wait);
        dialogs.Field("External Name").Change("Ballot Colour");
        dialogs.Field("Internal Name").Change("ballot_colour");
        dialogs.Button("Save").Click();
        // Cells joins the row's cell texts with single spaces, so the row reads as external name,
        // internal name, type and enabled flag.
        page.WaitForAssertion(() => Assert.Equal("Ballot Colour ballot_colour Text Yes", Cells(page.Row("Ballot Colour"))), Wait);

        // The edit button is found inside the row itself, so the dialog opens on this category and
        // not on another one.
        dialogs.OpenDialog(page.Row("Ballot Colour").QuerySelector("button[aria-label=edit]")!);
        Assert.Equal("ballot_colour", dialogs.Field("Internal Name").GetAttribute("value"));
        dialogs.Field("External Name").Change("Ballot Color");
        var type = dialogs.FindComponent<MudSelect<int>>();
        // ValueChanged is invoked on the renderer's dispatcher instead of clicking an item in the
        // select's popover. After the save, the row's type cell must then read Number.
        await dialogs.InvokeAsync(() => type.Instance.ValueChanged.InvokeAsync(types.Single(t => t.DisplayName!.StartsWith("Number")).Id));
        dialogs.Find("input[type=checkbox]").Change(false);
        dialogs.Button("Save").Click();
        page.WaitForAssertion(() => Assert.Equal("Ballot Color ballot_colour Number No", Cells(page.Row("Ballot Color"))), Wait);

        // Refresh shows a category saved elsewhere meanwhile, under the system still shown as chosen.
        await context.Services.GetRequiredService<IValueCategoryService>().Save(new AddUpdateValueCategoryCommand(0, "ballot_shape", "Ballot Shape", true, 1, types[0].Id, null));
        page.Button("Refresh").Click();
        page.WaitForAssertion(() => page.Row("Ballot Shape"), Wait);
        Assert.Equal("system-management", page.Find(".mud-select input").GetAttribute("value"));
    }

    /// <summary>
    /// Every whitespace run, including the breaks between cells, becomes one space and the ends are
    /// trimmed, so "  Ballot Colour\n  ballot_colour " gives "Ballot Colour ballot_colour".
    /// </summary>
    private static string Cells(AngleSharp.Dom.IElement row) =>
        System.Text.RegularExpressions.Regex.Replace(row.TextContent, @"\s+", " ").Trim();
}
