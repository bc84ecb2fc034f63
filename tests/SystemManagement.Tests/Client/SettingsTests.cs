using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SystemManagement.Client.Pages.InternalSettings;
using SystemManagement.Client.Pages.PublicSettings;
using SystemManagement.Client.Pages.SystemSettings;
using SystemManagement.Infrastructure.Contexts;
using SystemManagement.Tests.Server;
using SystemEntity = SystemManagement.Domain.Entities.System;

namespace SystemManagement.Tests.Client;

/// <summary>
/// The three settings pages and their dialogs, rendered with bUnit on the real ClientInfrastructure
/// services against the in-process Server, signed in as the seeded admin. They work on a system
/// of their own, so the image settings they make are the only ones of that system; its images go
/// to Azurite in a container named after it.
/// </summary>
[Collection(ServerCollection.Name)]
public class SettingsTests(ServerFixture server)
{
    private const string SystemName = "tests-settings";
    private static readonly TimeSpan Wait = ClientContext.Wait;

    [Fact]
    public async Task System_settings_of_text_integer_and_boolean_are_added_and_edited()
    {
        await using var context = await SignedInContext();
        var screen = await OpenList<SystemSettings>(context);

        await screen.Create("Welcome Text", "welcome_text", value: "Hello staff");
        await screen.SaveAndWaitClosed();
        await screen.Create("Max Items", "max_items", "Integer", value: "12a");
        await screen.Save();
        screen.Dialogs.WaitForAssertion(() => Assert.Contains("Unable to save the value. It is an integer type but the value contains text values.", screen.Snackbars), Wait);
        await screen.Dialogs.Field("Value").ChangeAsync(new ChangeEventArgs { Value = "25" });
        await screen.SaveAndWaitClosed();
        await screen.Create("Maintenance Mode", "maintenance_mode", "Boolean", on: true);
        await screen.SaveAndWaitClosed();
        screen.AssertRow("Welcome Text welcome_text Varchar Hello staff Yes");
        screen.AssertRow("Max Items max_items Integer 25 Yes");
        screen.AssertRow("Maintenance Mode maintenance_mode Boolean True Yes");

        await screen.Edit("welcome_text");
        await screen.Dialogs.Field("Value").ChangeAsync(new ChangeEventArgs { Value = "Hello again" });
        await screen.Switch("Enabled").ChangeAsync(new ChangeEventArgs { Value = false });
        await screen.SaveAndWaitClosed();
        await screen.Edit("max_items");
        await screen.Dialogs.Field("Value").ChangeAsync(new ChangeEventArgs { Value = "40" });
        await screen.SaveAndWaitClosed();
        // A true boolean saved again with its switch untouched stays true.
        await screen.Edit("maintenance_mode");
        await screen.Dialogs.Field("External Name").ChangeAsync(new ChangeEventArgs { Value = "Maintenance" });
        await screen.SaveAndWaitClosed();

        screen.AssertRow("Welcome Text welcome_text Varchar Hello again No");
        screen.AssertRow("Max Items max_items Integer 40 Yes");
        screen.AssertRow("Maintenance maintenance_mode Boolean True Yes");
    }

    [Fact]
    public async Task System_images_are_checked_stored_and_shown_again()
    {
        await using var context = await SignedInContext();
        var screen = await OpenList<SystemSettings>(context);
        var images = new (string Type, string InternalName, string File, byte[] Data)[]
        {
            ("Background Image", "background_image", "background.png", Png(60, 30)),
            ("Browser Favorite Icon", "favorite_icon", "favicon.ico", Ico(16)),
            ("Taskbar Shortcut Icon", "taskbar_icon", "taskbar.ico", Ico(32)),
            ("Desktop Shortcut Icon", "desktop_icon", "desktop.ico", Ico(96)),
            ("Apple Touch Icon", "apple_touch_icon", "apple.ico", Ico(180)),
        };

        foreach (var image in images)
        {
            await screen.Create(image.Type, type: image.Type);
            Assert.Equal(image.InternalName, screen.Dialogs.Field("Internal Name").GetAttribute("value"));
            // The upload button opens the browser's file picker once.
            var pickers = context.JSInterop.Invocations["mudFileUpload.openFilePicker"].Count;
            await Click(screen.Dialogs, () => screen.Dialogs.Find(".mud-file-upload button"));
            Assert.Equal(pickers + 1, context.JSInterop.Invocations["mudFileUpload.openFilePicker"].Count);
            if (image.InternalName == "favorite_icon")
            {
                screen.Upload("favicon32.ico", Ico(32));
                await screen.Save();
                screen.Dialogs.WaitForAssertion(() => Assert.Contains("The selected image must be exactly 16x16 pixels.", screen.Snackbars), Wait);
                screen.Upload("favicon.png", Png(16, 16));
                await screen.Save();
                screen.Dialogs.WaitForAssertion(() => Assert.Contains("Invalid file extension detected. Extension: 'png'", screen.Snackbars), Wait);
            }
            screen.Upload(image.File, image.Data);
            await screen.SaveAndWaitClosed();
        }

        foreach (var image in images)
        {
            await screen.Edit(image.InternalName);
            screen.Dialogs.WaitForAssertion(() => Assert.Equal(image.File, screen.Dialogs.Find(".mud-dialog img").GetAttribute("alt")), Wait);
            Assert.Equal($"data:image/png;base64,{Convert.ToBase64String(image.Data)}", screen.Dialogs.Find(".mud-dialog img").GetAttribute("src"));
            await screen.Cancel();
        }
    }

    [Fact]
    public async Task Internal_settings_are_added_and_edited()
    {
        await using var context = await SignedInContext();
        await AddAndEditAccountSetting(await OpenList<InternalSettings>(context), "staff_theme");
    }

    [Fact]
    public async Task Public_settings_are_added_and_edited()
    {
        await using var context = await SignedInContext();
        await AddAndEditAccountSetting(await OpenList<PublicSettings>(context), "public_theme");
    }

    /// <summary>
    /// Adds a text setting that users may not edit, then renames it, makes it a number, lets users
    /// edit it and disables it.
    /// </summary>
    private static async Task AddAndEditAccountSetting<TPage>(Screen<TPage> screen, string internalName) where TPage : IComponent
    {
        await screen.Create("Theme", internalName);
        await screen.Switch("User Editable").ChangeAsync(new ChangeEventArgs { Value = false });
        await screen.SaveAndWaitClosed();
        screen.AssertRow($"Theme {internalName} Text (varchar) No Yes");

        await screen.Edit(internalName);
        await screen.Dialogs.Field("External Name").ChangeAsync(new ChangeEventArgs { Value = "Colour Theme" });
        await screen.Pick(screen.Dialogs, ".mud-dialog .mud-select", "Number (int)");
        await screen.Switch("User Editable").ChangeAsync(new ChangeEventArgs { Value = true });
        await screen.Switch("Enabled").ChangeAsync(new ChangeEventArgs { Value = false });
        await screen.SaveAndWaitClosed();
        screen.AssertRow($"Colour Theme {internalName} Number (int) Yes No");
    }

    /// <summary>
    /// A context signed in as the admin (the token in local storage, read as the client reads it at
    /// start), on a system of the tests' own.
    /// </summary>
    private async Task<BunitContext> SignedInContext()
    {
        var context = await ClientContext.NewAdminAsync(server);

        using var scope = server.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<SystemManagementContext>();
        if (!db.Systems.Any(s => s.InternalName == SystemName))
        {
            db.Systems.Add(new SystemEntity { InternalName = SystemName, PublicName = "Settings Tests" });
            await db.SaveChangesAsync();
        }
        return context;
    }

    /// <summary>
    /// The list page with the popover and dialog providers beside it, its system picked.
    /// </summary>
    private static async Task<Screen<TPage>> OpenList<TPage>(BunitContext context) where TPage : IComponent
    {
        var screen = new Screen<TPage>(context, context.Render<MudPopoverProvider>(), context.Render<MudDialogProvider>(), context.Render<TPage>());
        screen.Page.WaitForAssertion(() => Assert.Empty(screen.Page.FindAll(".mud-progress-linear")), Wait);
        await screen.Pick(screen.Page, ".mud-select", SystemName);
        screen.Page.WaitForAssertion(() => Assert.NotEmpty(screen.Page.FindAll(".mud-table")), Wait);
        return screen;
    }

    /// <summary>
    /// Finds and clicks in one go on the renderer, so no render comes between the two. It does not
    /// wait for the handler, which may wait for a dialog to close.
    /// </summary>
    private static Task Click<T>(IRenderedComponent<T> within, Func<IElement> find) where T : IComponent =>
        within.InvokeAsync(() => find().Click());

    private sealed record Screen<TPage>(BunitContext Context, IRenderedComponent<MudPopoverProvider> Popovers,
        IRenderedComponent<MudDialogProvider> Dialogs, IRenderedComponent<TPage> Page) where TPage : IComponent
    {
        /// <summary>
        /// Opens the select and clicks the option with the given text, as a user does.
        /// </summary>
        public async Task Pick<T>(IRenderedComponent<T> within, string select, string option) where T : IComponent
        {
            await Click(within, () => within.Find($"{select} .mud-input-control"));
            Popovers.WaitForAssertion(() => Assert.Contains(Popovers.FindAll(".mud-popover-open .mud-list-item"), i => i.TextContent.Trim() == option), Wait);
            await Click(Popovers, () => Popovers.FindAll(".mud-popover-open .mud-list-item").First(i => i.TextContent.Trim() == option));
        }

        /// <summary>
        /// Opens the dialog with Create and fills it in; a value goes to the text box, on to the
        /// boolean switch.
        /// </summary>
        public async Task Create(string externalName, string? internalName = null, string? type = null, string? value = null, bool? on = null)
        {
            await Click(Page, () => Page.FindAll("button").Single(b => b.TextContent.Contains("Create")));
            WaitLoaded();
            await Dialogs.Field("External Name").ChangeAsync(new ChangeEventArgs { Value = externalName });
            if (type != null)
                await Pick(Dialogs, ".mud-dialog .mud-select", type);
            if (internalName != null)
                await Dialogs.Field("Internal Name").ChangeAsync(new ChangeEventArgs { Value = internalName });
            if (value != null)
                await Dialogs.Field("Value").ChangeAsync(new ChangeEventArgs { Value = value });
            if (on != null)
                await Switch("Value").ChangeAsync(new ChangeEventArgs { Value = on.Value });
        }

        public async Task Edit(string internalName)
        {
            await Click(Page, () => Page.FindAll(".mud-table tbody tr").Single(r => r.TextContent.Contains(internalName)).QuerySelector("button[aria-label=edit]")!);
            WaitLoaded();
        }

        public Task Save() => Click(Dialogs, () => Dialogs.Find(".mud-dialog-actions button:last-child"));

        public async Task SaveAndWaitClosed()
        {
            await Save();
            Dialogs.WaitForAssertion(() => Assert.Empty(Dialogs.FindAll(".mud-dialog")), Wait);
        }

        public async Task Cancel()
        {
            await Click(Dialogs, () => Dialogs.Find(".mud-dialog-actions button:first-child"));
            Dialogs.WaitForAssertion(() => Assert.Empty(Dialogs.FindAll(".mud-dialog")), Wait);
        }

        /// <summary>
        /// Picks a file in the dialog's upload, which then shows it.
        /// </summary>
        public void Upload(string name, byte[] data)
        {
            Dialogs.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(data, name));
            Dialogs.WaitForAssertion(() => Assert.Equal(name, Dialogs.Find(".mud-dialog img").GetAttribute("alt")), Wait);
        }

        public IElement Switch(string label) =>
            Dialogs.FindAll(".mud-dialog .mud-switch").First(s => s.TextContent.Trim() == label).QuerySelector("input")!;

        /// <summary>
        /// Waits until the list shows a row whose cells, joined by spaces, are the given text.
        /// </summary>
        public void AssertRow(string cells) =>
            Page.WaitForAssertion(() => Assert.Contains(cells, Page.FindAll(".mud-table tbody tr")
                .Select(r => string.Join(" ", r.QuerySelectorAll("td").Select(td => td.TextContent.Trim())).Trim())), Wait);

        public IEnumerable<string> Snackbars => Context.Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(s => s.Message);

        private void WaitLoaded() =>
            Dialogs.WaitForAssertion(() => Assert.False(Dialogs.Find(".mud-dialog-actions button:last-child").HasAttribute("disabled")), Wait);
    }

    private static byte[] Png(int width, int height)
    {
        using var image = new Image<Rgba32>(width, height, new Rgba32(40, 160, 120));
        using var stream = new MemoryStream();
        image.SaveAsPng(stream);
        return stream.ToArray();
    }

    /// <summary>
    /// An icon file holding one PNG image of the given size: the 6-byte header, one 16-byte
    /// directory entry (width and height bytes first) and the image.
    /// </summary>
    private static byte[] Ico(int size)
    {
        var png = Png(size, size);
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        writer.Write((ushort)0);
        writer.Write((ushort)1);
        writer.Write((ushort)1);
        writer.Write((byte)size);
        writer.Write((byte)size);
        writer.Write((byte)0);
        writer.Write((byte)0);
        writer.Write((ushort)1);
        writer.Write((ushort)32);
        writer.Write((uint)png.Length);
        writer.Write((uint)22);
        writer.Write(png);
        return stream.ToArray();
    }
}
