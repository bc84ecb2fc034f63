/*
 * Each test drives a page the way a user would: it opens a dialog with Create or a row button,
 * types into fields, clicks Save and then reads the table. The ballot and alert tests first seed
 * registrants, elections and ballots through the server's HTTP API with an admin client. Dialogs,
 * pickers and popovers render inside the providers from Providers, so most lookups go through
 * those rather than through the page. Rendering and server calls finish later, so every check that
 * depends on them runs inside WaitForAssertion, directly or through Create, Pick and Row, and is
 * retried until Wait runs out.
 */
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using SystemManagement.Application.Features.StubElections.Commands;
using SystemManagement.Application.Features.StubsBallotData.Commands;
using SystemManagement.Application.Responses.StubsBallotData;
using SystemManagement.Application.Responses.StubsElections;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.Client.Pages.NorbeNorStubs;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Tests.Server;

namespace SystemManagement.Tests.Client;

/// <summary>
/// The NorbeNor stub pages (registrants, elections, ballots, voter alerts), rendered with bUnit and
/// signed in as the seeded admin, on the real ClientInfrastructure services against the in-process
/// Server. Each test makes its own rows, told apart from others' by a unique name.
/// </summary>
[Collection(ServerCollection.Name)]
public class NorbeNorStubsTests(ServerFixture server)
{
    private static readonly TimeSpan Wait = ClientContext.Wait;

    [Fact]
    public async Task The_registrants_page_adds_a_registrant_with_a_new_number_and_a_county_and_edits_it()
    {
        var last = Unique("Lee");
        await using var context = await ClientContext.NewAdminAsync(server);
        var (popovers, dialogs) = Providers(context);
        var page = context.Render<NorbeNorStubs>();

        Create(page);
        // The server supplies a seven-digit registrant number when the dialog opens, and it
        // arrives after the dialog renders, so the test waits for it.
        dialogs.WaitForAssertion(() => Assert.Matches("^[0-9]{7}$", dialogs.Field("Registrant Id").GetAttribute("value")), Wait);
        var number = dialogs.Field("Registrant Id").GetAttribute("value");
        dialogs.Field("First Name").Change("Ann");
        dialogs.Button("Save").Click();
        // Saving with the last name empty keeps the dialog open and shows the validator's message.
        dialogs.WaitForAssertion(() => Assert.Contains("Last name is required.", dialogs.Markup), Wait);

        dialogs.Field("Last Name").Change(last);
        dialogs.Field("City").Change("Dover");
        dialogs.Field("Date Of Birth").Click();
        popovers.WaitForElement("button.mud-picker-calendar-day");
        // Picks day 15 of whatever month the calendar opens on, which is why the later check only
        // looks for /15/ in the date.
        popovers.FindAll("button.mud-picker-calendar-day").First(d => d.TextContent.Trim() == "15").Click();
        dialogs.Button("Save").Click();
        var row = Row(page, last);
        Assert.Contains(number!, row.TextContent);
        // No county was typed, so this checks the county the dialog filled in by itself.
        Assert.Contains("Adams County", row.TextContent);
        Assert.Contains("Dover", row.TextContent);

        row.QuerySelector("button[aria-label=edit]")!.Click();
        dialogs.WaitForAssertion(() => Assert.Equal(last, dialogs.Field("Last Name").GetAttribute("value")), Wait);
        Assert.Contains("/15/", dialogs.Field("Date Of Birth").GetAttribute("value"));
        dialogs.Field("City").Change("Smyrna");
        dialogs.Button("Save").Click();
        page.WaitForAssertion(() => Assert.Contains("Smyrna", Row(page, last).TextContent), Wait);
        // Editing keeps the number given at creation.
        Assert.Contains(number!, Row(page, last).TextContent);
    }

    [Fact]
    public async Task The_elections_page_adds_an_election_with_a_new_id_and_edits_it()
    {
        var name = Unique("General");
        await using var context = await ClientContext.NewAdminAsync(server);
        var (_, dialogs) = Providers(context);
        var page = context.Render<NorbeNorStubsElections>();

        Create(page);
        // The election id offered when the dialog opens has four or five digits.
        dialogs.WaitForAssertion(() => Assert.Matches("^[0-9]{4,5}$", dialogs.Field("Election Id").GetAttribute("value")), Wait);
        var electionId = dialogs.Field("Election Id").GetAttribute("value");
        dialogs.Field("Name").Change(name);
        dialogs.Field("Type").Change("General");
        dialogs.Button("Save").Click();
        var row = Row(page, name);
        Assert.Contains(electionId!, row.TextContent);
        // None of the dialog's dates were set, so today's date in the row shows that they default
        // to today.
        Assert.Contains(DateTime.Today.ToString("MM/dd/yyyy"), row.TextContent);

        row.QuerySelector("button[aria-label=edit]")!.Click();
        dialogs.WaitForAssertion(() => Assert.Equal(name, dialogs.Field("Name").GetAttribute("value")), Wait);
        dialogs.Field("Type").Change("Special");
        dialogs.Button("Save").Click();
        page.WaitForAssertion(() => Assert.Contains("Special", Row(page, name).TextContent), Wait);
    }

    [Fact]
    public async Task The_ballots_page_adds_ballot_data_for_a_picked_registrant_and_election_and_edits_it()
    {
        // The registrant and election are seeded through the API, so only the ballot dialog is
        // driven through the page.
        var admin = await server.CreateAdminClientAsync();
        var (last, registrant) = await AddRegistrantAsync(admin, "Clark County");
        var (name, _) = await AddElectionAsync(admin);
        await using var context = await ClientContext.NewAdminAsync(server);
        var (_, dialogs) = Providers(context);
        var page = context.Render<NorbeNorStubsBallots>();

        Create(page);
        // The registrant field shows this placeholder before anything is picked, and waiting for
        // it waits for the dialog to load.
        dialogs.WaitForAssertion(() => Assert.Equal("Select A Registrant", dialogs.Field("Registrant").GetAttribute("value")), Wait);
        // The dialog's first icon button opens the registrant picker and the second opens the
        // election picker.
        Pick(dialogs, dialogs.FindAll(".mud-dialog button.mud-icon-button")[0], last);
        Pick(dialogs, dialogs.FindAll(".mud-dialog button.mud-icon-button")[1], name);
        dialogs.WaitForAssertion(() => Assert.Equal(name, dialogs.Field("Election").GetAttribute("value")), Wait);
        // A picked registrant is shown as last name, a comma, then first name.
        Assert.Equal($"{last}, Ann", dialogs.Field("Registrant").GetAttribute("value"));
        dialogs.Field("Ballot Id").Change("9001");
        dialogs.Field("Status Reason").Change("Signature verified");
        dialogs.Button("Save").Click();
        // Status was left empty, so Save is refused with this message.
        dialogs.WaitForAssertion(() => Assert.Contains("A status is required.", dialogs.Markup), Wait);

        dialogs.Field("Status").Change("Accepted");
        dialogs.Button("Save").Click();
        var row = Row(page, last);
        // The first five cells hold registrant, election, ballot id, status and status reason, in
        // that order.
        Assert.Equal(new[] { $"{last}, Ann", name, "9001", "Accepted", "Signature verified" }, row.QuerySelectorAll("td").Take(5).Select(td => td.TextContent.Trim()));

        // In this table the row's select button opens the ballot for editing.
        row.QuerySelector("button[aria-label=select]")!.Click();
        dialogs.WaitForAssertion(() => Assert.Equal("Accepted", dialogs.Field("Status").GetAttribute("value")), Wait);
        Assert.Equal($"{last}, Ann", dialogs.Field("Registrant").GetAttribute("value"));
        dialogs.Field("Status").Change("Cured");
        dialogs.Button("Save").Click();
        page.WaitForAssertion(() => Assert.Contains("Cured", Row(page, last).TextContent), Wait);
        var saved = await admin.PostAsJsonAsync("api/StubsBallotData/GetStubsBallotDataByRegistrantIdQuery", new { Id = registrant });
        // Asking the API for this registrant's ballots finds only one, so the edit changed the row
        // instead of adding another.
        Assert.Single((await saved.Content.ReadFromJsonAsync<Result<List<StubsBallotDataResponse>>>())!.Data);
    }

    /// <summary>
    /// Ballots of two registrants in two elections; the page's pickers narrow the list to one
    /// registrant's, one election's, or the one ballot of both.
    /// </summary>
    [Fact]
    public async Task The_ballots_page_filters_by_registrant_by_election_and_by_both()
    {
        var admin = await server.CreateAdminClientAsync();
        var (lee, leeId) = await AddRegistrantAsync(admin, "Adams County");
        var (ray, rayId) = await AddRegistrantAsync(admin, "Baker County");
        var (general, generalId) = await AddElectionAsync(admin);
        var (primary, primaryId) = await AddElectionAsync(admin);
        // Lee has ballots in both elections and Ray only in the primary, so each filter below can
        // be told from the others by its row count.
        await AddBallotAsync(admin, leeId, generalId, 1);
        await AddBallotAsync(admin, leeId, primaryId, 2);
        await AddBallotAsync(admin, rayId, primaryId, 3);
        await using var context = await ClientContext.NewAdminAsync(server);
        var (_, dialogs) = Providers(context);
        var page = context.Render<NorbeNorStubsBallots>();
        // Both helpers look up afresh on each call, since rendering can replace the elements.
        // Button index 0 picks a registrant and index 1 picks an election.
        IElement FilterButton(int index) => page.WaitForElements("button.mud-icon-button")[index];
        string[] Shown() => page.FindAll("tbody tr").Select(tr => tr.TextContent).ToArray();

        Pick(dialogs, FilterButton(0), lee);
        // Other tests' ballots share the table, so the unique names are what keep this count at
        // two.
        page.WaitForAssertion(() => Assert.Equal(2, Shown().Length), Wait);
        Assert.All(Shown(), r => Assert.Contains(lee, r));
        Assert.Contains(Shown(), r => r.Contains(general));
        Assert.Contains(Shown(), r => r.Contains(primary));

        // Button 2 drops the registrant filter, since the primary rows found next include Ray's.
        FilterButton(2).Click();
        Pick(dialogs, FilterButton(1), primary);
        page.WaitForAssertion(() => Assert.Equal(2, Shown().Length), Wait);
        Assert.All(Shown(), r => Assert.Contains(primary, r));
        Assert.Contains(Shown(), r => r.Contains(lee));
        Assert.Contains(Shown(), r => r.Contains(ray));

        // Both filters now apply, leaving only Ray's primary ballot.
        Pick(dialogs, FilterButton(0), ray);
        page.WaitForAssertion(() => Assert.Single(Shown()), Wait);
        Assert.Contains(ray, Shown()[0]);
        Assert.Contains(primary, Shown()[0]);
    }

    [Fact]
    public async Task The_voter_alerts_page_adds_an_alert_for_a_picked_registrant_in_its_county_and_edits_it()
    {
        var admin = await server.CreateAdminClientAsync();
        var (last, _) = await AddRegistrantAsync(admin, "Baker County");
        await using var context = await ClientContext.NewAdminAsync(server);
        var (_, dialogs) = Providers(context);
        var page = context.Render<NorbeNorStubsVoterAlerts>();

        Create(page);
        dialogs.WaitForElement(".mud-dialog");
        // Saved again until the dialog has loaded and its validator answers.
        dialogs.WaitForAssertion(() =>
        {
            dialogs.Button("Save").Click();
            Assert.Contains("Registrant is required.", dialogs.Markup);
        }, Wait);
        Assert.Contains("Alert trigger is required.", dialogs.Markup);

        // Picking a registrant fills the County field from that registrant, which is checked next.
        Pick(dialogs, dialogs.Find(".mud-dialog button[aria-label='filter by registrant']"), last);
        dialogs.WaitForAssertion(() => Assert.Equal("Baker County", dialogs.Field("County").GetAttribute("value")), Wait);
        dialogs.Field("Alert Trigger").Change("Address change");
        dialogs.Button("Save").Click();
        var row = Row(page, last);
        var cells = row.QuerySelectorAll("td").Select(td => td.TextContent.Trim()).ToArray();
        // cells[1..4] are the second to fourth cells; the fifth, cells[4], holds a Guid the new
        // alert was given.
        Assert.Equal(new[] { $"{last}, Ann", "Baker County", "Address change" }, cells[1..4]);
        Assert.True(Guid.TryParse(cells[4], out _));

        row.QuerySelector("button[aria-label=edit]")!.Click();
        dialogs.WaitForAssertion(() => Assert.Equal("Address change", dialogs.Field("Alert Trigger").GetAttribute("value")), Wait);
        dialogs.Field("Alert Trigger").Change("Ballot rejected");
        dialogs.Button("Save").Click();
        page.WaitForAssertion(() => Assert.Contains("Ballot rejected", Row(page, last).TextContent), Wait);
        // The edit keeps the alert's Guid.
        Assert.Contains(cells[4], Row(page, last).TextContent);
    }

    /// <summary>
    /// Appends the first eight hex digits of a new Guid, so Unique("Lee") gives something like
    /// Lee3f2a9c1b.
    /// </summary>
    private static string Unique(string name) => $"{name}{Guid.NewGuid().ToString("N")[..8]}";

    [Fact]
    public async Task An_edit_dialog_opened_for_a_record_that_is_gone_reports_it_and_closes()
    {
        await using var context = await ClientContext.NewAdminAsync(server);
        var (_, dialogs) = Providers(context);
        var dialogService = context.Services.GetRequiredService<IDialogService>();
        async Task Gone<TDialog>(string idParameter) where TDialog : IComponent
        {
            // Each dialog gets int.MaxValue under its own id parameter name, an id the test
            // expects no record to have.
            var parameters = new DialogParameters { { idParameter, int.MaxValue }, { "Title", "Edit" } };
            // ShowAsync is wrapped in InvokeAsync so it runs on the renderer's dispatcher.
            var dialog = await dialogs.InvokeAsync(() => dialogService.ShowAsync<TDialog>("Edit", parameters));
            // The dialog must close by itself, as cancelled, within Wait; the type name labels the
            // failure.
            Assert.True((await dialog.Result.WaitAsync(Wait))!.Canceled, typeof(TDialog).Name);
            Assert.Single(context.Snackbar().ShownSnackbars, s => s.Severity == Severity.Error);
            // Clearing the snackbars lets the next dialog's Single check count only its own error.
            context.Snackbar().Clear();
        }

        await Gone<AddEditStubBallot>("StubBallotDataId");
        await Gone<AddEditStubElection>("StubElectionId");
        await Gone<AddEditStubRegistrant>("StubRegistrantId");
        await Gone<AddEditStubVoterAlert>("StubVoterAlertId");
        await Gone<SystemManagement.Client.Pages.ValueCategories.AddEditValueCategoryDialog>("CategoryId");
        await Gone<SystemManagement.Client.Pages.Permissions.AddEditPermissionDialog>("PermissionId");
    }

    /// <summary>
    /// The popover provider (selects, date pickers, tooltips) and the dialog provider the pages'
    /// dialogs open in.
    /// </summary>
    private static (IRenderedComponent<MudPopoverProvider>, IRenderedComponent<MudDialogProvider>) Providers(BunitContext context) =>
        (context.Render<MudPopoverProvider>(), context.Render<MudDialogProvider>());

    private static void Create<TPage>(IRenderedComponent<TPage> page) where TPage : class, IComponent
    {
        // The Create button may not be rendered yet, so the test waits for it before clicking.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("button"), b => b.TextContent.Trim() == "Create"), Wait);
        page.FindAll("button").First(b => b.TextContent.Trim() == "Create").Click();
    }

    /// <summary>
    /// Opens a picker with its button, searches it for the text and selects that row.
    /// </summary>
    private static void Pick(IRenderedComponent<MudDialogProvider> dialogs, IElement opener, string text)
    {
        // The dialog count taken before opening tells when the picker has closed again, even when
        // it opened over another dialog.
        var before = dialogs.FindAll(".mud-dialog").Count;
        opener.Click();
        // The newest dialog is the picker, and a row with a Select button means its list has
        // loaded.
        dialogs.WaitForAssertion(() => Assert.Contains(dialogs.FindAll(".mud-dialog").Last().QuerySelectorAll("tbody tr"), tr => tr.TextContent.Contains("Select")), Wait);
        dialogs.FindAll(".mud-dialog").Last().QuerySelector("input[placeholder=Search]")!.Change(text);
        // The search must leave exactly one row, which holds when the text is a unique name.
        dialogs.WaitForAssertion(() => Assert.Single(dialogs.FindAll(".mud-dialog").Last().QuerySelectorAll("tbody tr")), Wait);
        dialogs.FindAll(".mud-dialog").Last().QuerySelectorAll("tbody tr button").Single(b => b.TextContent.Trim() == "Select").Click();
        dialogs.WaitForAssertion(() => Assert.Equal(before, dialogs.FindAll(".mud-dialog").Count), Wait);
    }

    /// <summary>
    /// The page's row holding the text, once the table shows it with all rows on one page.
    /// </summary>
    private static IElement Row<TPage>(IRenderedComponent<TPage> page, string text) where TPage : class, IComponent
    {
        IElement? row = null;
        page.WaitForAssertion(() =>
        {
            var table = page.FindComponents<MudTableBase>().Single().Instance;
            // Raises rows per page to 100 so the row is not on a later page. The call is not
            // awaited; a later retry sees the re-rendered table.
            if (table.RowsPerPage < 100)
                page.InvokeAsync(() => table.SetRowsPerPage(100));
            // Single fails on zero or several matches, and WaitForAssertion retries until exactly
            // one row holds the text or Wait runs out.
            row = page.FindAll("tbody tr").Single(tr => tr.TextContent.Contains(text));
        }, Wait);
        return row!;
    }

    private static async Task<(string LastName, int Id)> AddRegistrantAsync(HttpClient admin, string county)
    {
        var last = Unique("Lee");
        // The registrant is always named Ann with a unique last name, and its id is read back from
        // the full list by that last name.
        await admin.AddStubRegistrantAsync("Ann", last, county);
        var all = await admin.PostAsync<Result<List<StubsRegistrantResponse>>>("api/StubsRegistrants/GetAllStubsRegistrantsQuery", new { });
        return (last, all.Data.Single(r => r.LastName == last).Id);
    }

    private static async Task<(string Name, int Id)> AddElectionAsync(HttpClient admin)
    {
        var name = Unique("Election");
        // A new election id is fetched from the server and passed to the command. The row's own Id
        // is read back afterwards by name.
        var id = await admin.PostAsync<Result<int>>("api/StubsElections/GetNewElectionIdQuery", new { });
        await admin.PostAsync<Result>("api/StubElections/AddUpdateStubsElectionsCommand", new AddUpdateStubsElectionsCommand(
            0, id.Data, name, "General", DateTime.Today, 0, DateTime.Today, DateTime.Today));
        var all = await admin.PostAsync<Result<List<StubsElectionsResponse>>>("api/StubElections/GetAllStubsElectionsQuery", new { });
        return (name, all.Data.Single(e => e.Name == name).Id);
    }

    /// <summary>
    /// Every seeded ballot has status Accepted.
    /// </summary>
    private static Task AddBallotAsync(HttpClient admin, int registrantId, int electionId, int dataId) =>
        admin.PostAsync<Result>("api/StubsBallotData/AddUpdateStubsBallotDataCommand",
            new AddUpdateStubsBallotDataCommand(0, electionId, registrantId, dataId, "Accepted", "Verified"));
}
