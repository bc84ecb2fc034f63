/*
 * Drives staff sign-in end to end. Each test makes its own account through StaffAccounts, renders
 * the login MFA dialog, the change-password page or the layout in a fresh bUnit context, and then
 * checks both what the user sees and what the Server accepts afterwards. OtpNet computes the
 * authenticator codes from the secret read back from the database, so MfaSecretAsync is called
 * only after the dialog has opened. Some tests change data other code reads, such as an account's
 * disabled flag and the logout_minutes setting of system 1; the idle test writes that setting back
 * in a finally block.
 */
using System.Diagnostics;
using System.Text;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using OtpNet;
using SystemManagement.Application.Features.InternalUser;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Utilities;
using SystemManagement.Client.Pages;
using SystemManagement.Client.Shared;
using SystemManagement.Tests.Server;

namespace SystemManagement.Tests.Client;

/// <summary>
/// Multi-factor sign-in through the login page and its dialogs, the change-password page and the
/// layout's idle logout, rendered with bUnit on the real services against the in-process Server.
/// The authenticator codes are computed from the secret the Server stored.
/// </summary>
[Collection(ServerCollection.Name)]
public class SignInTests(ServerFixture server)
{
    /// <summary>
    /// The shared timeout for every WaitForAssertion here, so all tests give the client the same
    /// time to react.
    /// </summary>
    private static readonly TimeSpan Wait = ClientContext.Wait;
    /// <summary>
    /// Every account made here gets this password. Sign-in, the MFA commands and change-password
    /// all reuse it, so accounts differ only by their tagged emails.
    /// </summary>
    private const string Password = "Staff#Pass2024";

    [Fact]
    public async Task Google_authenticator_shows_its_setup_refuses_a_wrong_code_and_signs_in_with_the_right_one()
    {
        // With MFA switched on, the password step alone does not sign in. It opens the code dialog
        // instead.
        var email = await MfaAccountAsync(InternalUserMfaEnums.MfaTypes.GoogleAuthenticator);
        // Declared outside the first using block because the second sign-in needs the same key
        // bytes after the first context is disposed.
        byte[] key;

        // The block disposes this context, so the second sign-in starts from a new client whose
        // local storage holds no token.
        await using (var first = StartSignIn(email))
        {
            // The dialog's setup query stores the secret; the code is computed from it.
            key = Encoding.UTF8.GetBytes(new MfaDataHelper(await MfaSecretAsync(email)).Data);
            // The manual code shown is the Base32 form of the key with its padding trimmed. For
            // this type the key is the UTF-8 bytes of the stored data, whereas the Microsoft test
            // Base32-decodes it.
            Assert.Contains("Manual Setup Code:", first.Dialogs.Markup);
            Assert.Equal(Base32Encoding.ToString(key).TrimEnd('='), first.Dialogs.Find(".qrCodeSetupCode").TextContent.Trim());
            // WrongCode returns a code outside the window the check allows, so the refusal cannot
            // come from a chance match.
            await first.EnterAsync(WrongCode(key));
            // A refusal means three things: the message in a snackbar, no token written to local
            // storage, and the address still at /admin/login.
            first.WaitUntilRefused("Unable to validate the google verification code.");
        }

        await using var second = StartSignIn(email);
        // The secret is stored by now, so the setup QR heading is no longer part of the dialog.
        Assert.DoesNotContain("Setup QR Code:", second.Dialogs.Markup);
        // ComputeTotp uses the current UTC time with OtpNet's default 30-second step and six
        // digits.
        await second.EnterAsync(new Totp(key).ComputeTotp());
        second.WaitUntilSignedIn();

        // The first step names the MFA type, never the secret; a disabled account's good code is refused.
        var step = await StaffAccounts.SendAsync(server, new LoginInternalUserCommand { Username = email, Password = Password });
        // The login step must return exactly one message, and that message must not hold the
        // secret as text.
        Assert.DoesNotContain(Encoding.UTF8.GetString(key), Assert.Single(step.Messages));
        // This sets IsAccountDisabled straight in the database. The command below goes through
        // MediatR without a page, so only the Server's check can refuse it.
        await DisableAsync(email);
        Assert.False((await StaffAccounts.SendAsync(server, new LoginWithGoogleAuthenticatorCommand { GoogleCode = new Totp(key).ComputeTotp(), UserName = email, Password = Password })).Succeeded);
    }

    [Fact]
    public async Task Microsoft_authenticator_shows_its_setup_qr_code_and_signs_in_with_the_code()
    {
        var email = await MfaAccountAsync(InternalUserMfaEnums.MfaTypes.MicrosoftAuthenticator);

        await using var signIn = StartSignIn(email);
        // The Microsoft dialog shows its setup QR code as an inline PNG data URI.
        Assert.StartsWith("data:image/png;base64,", signIn.Dialogs.Find(".mud-dialog img").GetAttribute("src"));
        // Here the stored data is Base32 text and is decoded to get the key bytes.
        var key = Base32Encoding.ToBytes(new MfaDataHelper(await MfaSecretAsync(email)).Data);
        await signIn.EnterAsync(new Totp(key).ComputeTotp());
        signIn.WaitUntilSignedIn();

        await DisableAsync(email);
        Assert.False((await StaffAccounts.SendAsync(server, new LoginWithMicrosoftAuthenticatorCommand { MicrosoftCode = new Totp(key).ComputeTotp(), UserName = email, Password = Password })).Succeeded);
    }

    [Fact]
    public async Task A_yubikey_is_bound_by_its_first_good_sign_in_and_another_keys_password_is_refused()
    {
        var email = await MfaAccountAsync(InternalUserMfaEnums.MfaTypes.YubiKey);
        // Two 12-character key ids. The first is bound by the first good sign-in; the second must
        // be refused afterwards.
        const string firstKey = "ccccccbbbbbb", otherKey = "ccccccdddddd";

        await using (var malformed = StartSignIn(email))
        {
            // The id is followed by 32 'x' characters. 'x' is not in the alphabet YubiKeyOtp draws
            // from, so the password is malformed.
            await malformed.EnterAsync(otherKey + new string('x', 32));
            malformed.WaitUntilRefused("Unable to validate the yubi key one time password.");
        }
        // A refused attempt must leave the account unbound, with HasBeenSet still false.
        Assert.False(new MfaDataHelper(await MfaSecretAsync(email)).HasBeenSet);

        await using (var bound = StartSignIn(email))
        {
            await bound.EnterAsync(YubiKeyOtp(firstKey));
            bound.WaitUntilSignedIn();
        }
        // The first accepted password stores its 12-character id as the account's KeyNumber.
        Assert.Equal(firstKey, new MfaDataHelper(await MfaSecretAsync(email)).KeyNumber);

        await using (var other = StartSignIn(email))
        {
            // Once the account is bound, a well-formed password from another key id is refused.
            await other.EnterAsync(YubiKeyOtp(otherKey));
            other.WaitUntilRefused("Unable to validate the yubi key one time password.");
        }

        await using var again = StartSignIn(email);
        // Random characters differ on each call, yet the bound id still signs in.
        await again.EnterAsync(YubiKeyOtp(firstKey));
        again.WaitUntilSignedIn();
    }

    [Fact]
    public async Task The_change_password_page_refuses_a_differing_confirmation_then_changes_the_password_and_returns()
    {
        // Tag makes the email unique, so runs and tests sharing the Server's database do not
        // collide.
        var email = $"pat.{Tag()}@example.org";
        const string newPassword = "Fresh#Pass2025";
        await StaffAccounts.AddAsync(server, email, "Pat", "Changer", Password);
        await using var context = ClientContext.SignedIn(server, await StaffAccounts.TokenAsync(server, email, Password));
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        // The navigation manager starts at the page's own escaped address, so after the refused
        // submit the test can check that the page stayed there.
        navigation.NavigateTo("/changepassword/%2FUsers");
        // The router hands the escaped address over unescaped.
        var page = context.Render<ChangePassword>(p => p.Add(c => c.ReturnUrl, "/Users"));

        await page.Field("Current Password").ChangeAsync(new ChangeEventArgs { Value = Password });
        await page.Field("Password").ChangeAsync(new ChangeEventArgs { Value = newPassword });
        // The confirmation differs only by a trailing "!", so the match rule is the only check
        // that fails.
        await page.Field("Confirm Password").ChangeAsync(new ChangeEventArgs { Value = newPassword + "!" });
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains("Password does not match confirm password", page.Markup), Wait);
        // The refusal must not navigate anywhere.
        Assert.EndsWith("/changepassword/%2FUsers", navigation.Uri);

        await page.Field("Confirm Password").ChangeAsync(new ChangeEventArgs { Value = newPassword });
        await page.Find("form").SubmitAsync();

        // On success the page navigates to its ReturnUrl, "/Users".
        page.WaitForAssertion(() => Assert.EndsWith("/Users", navigation.Uri), Wait);
        Assert.Contains(context.Services.GetRequiredService<ISnackbar>().ShownSnackbars, s => s.Message == "Password Changed");
        // The new password signs in at once: its expiry is not today.
        Assert.NotEmpty(await StaffAccounts.TokenAsync(server, email, newPassword));
        // The old password is refused once the change is saved.
        Assert.False((await StaffAccounts.SendAsync(server, new LoginInternalUserCommand { Username = email, Password = Password })).Succeeded);
    }

    [Fact]
    public async Task The_idle_timer_sends_a_user_who_does_nothing_to_the_logout_page_and_activity_restarts_it()
    {
        // With logout_minutes of system 1 at 1, the idle logout comes after about a minute. The
        // finally block sets the value to 30 whatever happens in between.
        await SetLogoutMinutesAsync(1);
        try
        {
            // The admin token is taken from the bearer header of the Server's admin HttpClient.
            var token = (await server.CreateAdminClientAsync()).DefaultRequestHeaders.Authorization!.Parameter!;
            // Two signed-in windows side by side: one left alone, one used once after 30 seconds.
            await using var idle = ClientContext.SignedIn(server, token);
            await using var used = ClientContext.SignedIn(server, token);
            // RenderLayout returns only after the layout has called timeOutCall, so both timers
            // are running before the clock starts.
            RenderLayout(idle);
            var usedLayout = RenderLayout(used);
            var clock = Stopwatch.StartNew();

            await Task.Delay(TimeSpan.FromSeconds(30));
            // Invoking TimerInterval on the renderer counts as activity for the used window and
            // restarts its one-minute timer 30 seconds in.
            await usedLayout.InvokeAsync(usedLayout.Instance.TimerInterval);

            // The idle window should log out near 60 s, and the used one near 30 + 60 = 90 s. The
            // ranges 55–75 s and 85–110 s leave slack for polling and renders.
            Assert.InRange(await LoggedOutAfterAsync(idle, clock), TimeSpan.FromSeconds(55), TimeSpan.FromSeconds(75));
            Assert.InRange(await LoggedOutAfterAsync(used, clock), TimeSpan.FromSeconds(85), TimeSpan.FromSeconds(110));
        }
        finally
        {
            await SetLogoutMinutesAsync(30);
        }
    }

    /// <summary>
    /// The layout around a page, under the authentication state, once it has handed itself to the
    /// activity script.
    /// </summary>
    private static IRenderedComponent<MainLayout> RenderLayout(BunitContext context)
    {
        // MainLayout is rendered inside CascadingAuthenticationState with a plain string as Body,
        // since it reads the authentication state.
        var state = context.Render<CascadingAuthenticationState>(p => p.AddChildContent<MainLayout>(m => m.Add(l => l.Body, "page")));
        state.WaitForAssertion(() => Assert.Contains(context.JSInterop.Invocations, i => i.Identifier == "timeOutCall"), Wait);
        return state.FindComponent<MainLayout>();
    }

    /// <summary>
    /// When the window was sent to /admin/logout, on the clock; the test fails after two minutes.
    /// </summary>
    private static async Task<TimeSpan> LoggedOutAfterAsync(BunitContext context, Stopwatch clock)
    {
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        // Polls every 250 ms against the shared clock, so the returned time counts from when both
        // layouts were ready.
        while (!navigation.Uri.EndsWith("/admin/logout"))
        {
            Assert.True(clock.Elapsed < TimeSpan.FromMinutes(2), "No idle logout within two minutes.");
            await Task.Delay(250);
        }
        return clock.Elapsed;
    }

    /// <summary>
    /// "t" plus the first 10 hex characters of a new Guid, for example "t3f9a0c12be".
    /// </summary>
    private static string Tag() => "t" + Guid.NewGuid().ToString("N")[..10];

    /// <summary>
    /// A new account with MFA of the kind switched on, as the Edit user page saves it; its email.
    /// </summary>
    private async Task<string> MfaAccountAsync(InternalUserMfaEnums.MfaTypes type)
    {
        var email = $"mfa.{Tag()}@example.org";
        var id = await StaffAccounts.AddAsync(server, email, "Mia", "Factor", Password);
        // Sent after AddAsync, so the account already has a password when MFA of the given type is
        // switched on.
        var saved = await StaffAccounts.SendAsync(server, new UpdateInternalUserCommand
        {
            UserId = id, FirstName = "Mia", LastName = "Factor", OrganizationId = 1, IsMfaEnabled = true, MfaType = type
        });
        Assert.True(saved.Succeeded, string.Join("; ", saved.Messages));
        return email;
    }

    /// <summary>
    /// Reads in a scope of its own, so it sees what the Server saved during the dialog's requests.
    /// A null secret comes back as an empty string.
    /// </summary>
    private Task<string> MfaSecretAsync(string email) =>
        StaffAccounts.WithDatabaseAsync(server, async database =>
            (await database.InternalAccounts.SingleAsync(a => a.Login == email)).MfaSecret ?? string.Empty);

    /// <summary>
    /// The assignment yields true, and WithDatabaseAsync saves the tracked change once the lambda
    /// returns.
    /// </summary>
    private Task<bool?> DisableAsync(string email) =>
        StaffAccounts.WithDatabaseAsync(server, async database =>
            (await database.InternalAccounts.SingleAsync(a => a.Login == email)).IsAccountDisabled = true);

    /// <summary>
    /// ExecuteUpdateAsync writes at once and returns the number of rows changed. The later
    /// SaveChangesAsync has nothing tracked to save.
    /// </summary>
    private Task<int> SetLogoutMinutesAsync(int minutes) =>
        StaffAccounts.WithDatabaseAsync(server, database => database.SystemSettings
            .Where(s => s.FkSystemSettingSystemId == 1 && s.InternalName == "logout_minutes")
            .ExecuteUpdateAsync(s => s.SetProperty(x => x.IntValue, minutes)));

    /// <summary>
    /// A six-digit code the authenticator check refuses now (it allows one step either side).
    /// </summary>
    private static string WrongCode(byte[] key)
    {
        var totp = new Totp(key);
        // Codes for now − 30 s, now and now + 30 s. The result is the first of the three fixed
        // candidates that is none of these; First throws only if all three candidates are valid.
        var valid = new[] { -30, 0, 30 }.Select(s => totp.ComputeTotp(DateTime.UtcNow.AddSeconds(s))).ToHashSet();
        return new[] { "000000", "111111", "222222" }.First(code => !valid.Contains(code));
    }

    /// <summary>
    /// A one-time password in YubiKey form: the key's 12-character id and 32 modhex characters.
    /// </summary>
    private static string YubiKeyOtp(string keyId) =>
        keyId + string.Concat(Enumerable.Range(0, 32).Select(_ => "cbdefghijklnrtuv"[Random.Shared.Next(16)]));

    /// <summary>
    /// Signs in on the login page with the account's password and waits for the MFA dialog.
    /// </summary>
    private MfaSignIn StartSignIn(string email)
    {
        // A new context that is not signed in. The dialog provider is rendered before signing in,
        // so the MFA dialog has somewhere to appear.
        var context = ClientContext.New(server);
        var dialogs = context.Render<MudDialogProvider>();
        ClientContext.SignIn(context, email, Password);
        // Finding the dialog's input inside the assertion makes the wait last until the dialog has
        // rendered.
        dialogs.WaitForAssertion(() => dialogs.Find(".mud-dialog input"), Wait);
        return new MfaSignIn(context, dialogs);
    }

    private sealed record MfaSignIn(BunitContext Context, IRenderedComponent<MudDialogProvider> Dialogs) : IAsyncDisposable
    {
        /// <summary>
        /// Types the code into the dialog and presses its Login button.
        /// </summary>
        public async Task EnterAsync(string code)
        {
            await Dialogs.Find(".mud-dialog input").ChangeAsync(new ChangeEventArgs { Value = code });
            // Single makes the test fail if the dialog ever shows more than one Login button.
            await Dialogs.FindAll(".mud-dialog button").Single(b => b.TextContent.Trim() == "Login").ClickAsync(new MouseEventArgs());
        }

        public void WaitUntilSignedIn()
        {
            var navigation = Context.Services.GetRequiredService<NavigationManager>();
            // A successful sign-in navigates to the site root.
            Dialogs.WaitForAssertion(() => Assert.Equal("http://localhost/", navigation.Uri), Wait);
            // Exactly one setItem call: the token is stored once.
            Assert.Single(Context.JSInterop.Invocations["localStorage.setItem"]);
        }

        public void WaitUntilRefused(string message)
        {
            var snackbar = Context.Services.GetRequiredService<ISnackbar>();
            Dialogs.WaitForAssertion(() => Assert.Contains(snackbar.ShownSnackbars, s => s.Message == message), Wait);
            Assert.Empty(Context.JSInterop.Invocations["localStorage.setItem"]);
            Assert.EndsWith("/admin/login", Context.Services.GetRequiredService<NavigationManager>().Uri);
        }

        /// <summary>
        /// Disposing the record disposes its bUnit context, so each sign-in starts clean.
        /// </summary>
        public ValueTask DisposeAsync() => Context.DisposeAsync();
    }
}
