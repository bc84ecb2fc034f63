/*
 * Runs MediatR requests through the fixture's SendAsync against the real handlers and the seeded
 * database, covering staff sign-in, roles, role permissions, paged staff lists and public-account
 * search. Each test makes a change with a command and then reads it back with a query, so both the
 * write and the read path are checked. Rows a test needs beyond the seed are written straight in
 * through the fixture's AddAsync. All tests in the collection share one database, so each uses
 * names and numbers that no other test uses.
 */
using System.Security.Claims;
using Microsoft.IdentityModel.JsonWebTokens;
using SystemManagement.Application.Features.ExternalUser.Queries;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Features.InternalUser.Queries;
using SystemManagement.Application.Features.Permissions.Queries;
using SystemManagement.Application.Features.Role.Commands;
using SystemManagement.Application.Features.Role.Queries;
using SystemManagement.Application.Features.RolePermissions.Commands;
using SystemManagement.Application.Features.RolePermissions.Queries;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Tests.Infrastructure;

/// <summary>
/// Jobs sent through MediatR to the handlers, running on the Infrastructure and the seeded
/// database.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class JobTests
{
    private readonly DatabaseFixture _fixture;

    /// <summary>
    /// xUnit creates one DatabaseFixture for the collection and hands that same instance to every
    /// test class in it, so rows added here are visible to the other classes in the collection.
    /// </summary>
    public JobTests(DatabaseFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task Seeded_admin_logs_in_and_a_wrong_password_is_refused()
    {
        var result = await _fixture.SendAsync(new LoginInternalUserCommand { Username = DatabaseFixture.AdminLogin, Password = DatabaseFixture.AdminPassword });

        // The handler's messages become the failure text, so a refused login shows why it was
        // refused instead of a bare false.
        Assert.True(result.Succeeded, string.Join(", ", result.Messages));
        // ReadJsonWebToken only parses the token and checks no signature, so these asserts cover
        // the claims the handler wrote, not whether the token is valid.
        var token = new JsonWebTokenHandler().ReadJsonWebToken(result.Data.Token);
        Assert.Equal(DatabaseFixture.AdminLogin, token.GetClaim(ClaimTypes.Email).Value);
        Assert.Equal("Internal", token.GetClaim("AccountType").Value);
        Assert.Equal("State Office", token.GetClaim("Organization").Value);
        // Permissions are carried as claims of type Permission; only one value that the seeded
        // admin's roles grant is checked here.
        Assert.Contains(token.Claims, c => c.Type == "Permission" && c.Value == "Users Allow View");

        // The token that was just issued is sent back with the same login and is accepted.
        var byToken = await _fixture.SendAsync(new LoginWithTokenAndEmailCommand { Token = result.Data.Token, Email = DatabaseFixture.AdminLogin });
        Assert.True(byToken.Succeeded, string.Join(", ", byToken.Messages));

        // A wrong password comes back as a failed Result rather than an exception, so Succeeded
        // can be asserted directly.
        var wrong = await _fixture.SendAsync(new LoginInternalUserCommand { Username = DatabaseFixture.AdminLogin, Password = "not-the-password" });
        Assert.False(wrong.Succeeded);
    }

    [Fact]
    public async Task A_new_role_is_listed_for_its_system_and_a_duplicate_name_is_refused()
    {
        var added = await _fixture.SendAsync(new AddUpdateRoleCommand(0, "Auditor", false, true, 1, 0));
        Assert.True(added.Succeeded, string.Join(", ", added.Messages));

        var roles = await _fixture.SendAsync(new GetRolesBySystemQuery(1));
        // The new role is listed under system 1 and reads as active.
        Assert.Contains(roles.Data, r => r.Name == "Auditor" && r.IsActive);

        // The same add sent a second time is refused because a role of that name already exists.
        var duplicate = await _fixture.SendAsync(new AddUpdateRoleCommand(0, "Auditor", false, true, 1, 0));
        Assert.False(duplicate.Succeeded);
    }

    [Fact]
    public async Task A_permission_is_granted_to_a_role_and_revoked()
    {
        await _fixture.SendAsync(new AddUpdateRoleCommand(0, "Clerk", false, true, 1, 0));
        // Single throws if more than one role is named Clerk, so no other test in the collection
        // may add a role with that name.
        int roleId = (await _fixture.SendAsync(new GetRolesBySystemQuery(1))).Data.Single(r => r.Name == "Clerk").Id;
        int permissionId = (await _fixture.SendAsync(new GetPermissionsBySystemQuery(1))).Data.First(p => p.Name == "Roles Allow View").Id;

        // With true, the role gains the permission, and the role-permission query then returns
        // exactly that one row.
        Assert.True((await _fixture.SendAsync(new SaveRolePermissionCommand(roleId, permissionId, 0, true))).Succeeded);
        var granted = await _fixture.SendAsync(new GetRolePermissionByRoleIdQuery(roleId));
        Assert.Equal(permissionId, Assert.Single(granted.Data).PermissionId);

        // The same command with false removes the row again, so the role ends up with no
        // permissions.
        Assert.True((await _fixture.SendAsync(new SaveRolePermissionCommand(roleId, permissionId, 0, false))).Succeeded);
        Assert.Empty((await _fixture.SendAsync(new GetRolePermissionByRoleIdQuery(roleId))).Data);
    }

    [Fact]
    public async Task Internal_users_are_paged_ordered_and_filtered()
    {
        await _fixture.AddAsync(
            StaffAccount("ann.pager@example.org", "Ann", "Pager"),
            StaffAccount("bob.pager@example.org", "Bob", "Pager"),
            StaffAccount("cy.pager@example.org", "Cy", "Pager"));

        // Worked example: the three Pager accounts sorted by first name descending give Cy, Bob,
        // Ann. Page 1 of size 2 holds Cy and Bob, and page 2 holds only Ann. TotalCount is 3 on
        // the first page because it counts every match, not just the rows of the page.
        var firstPage = await _fixture.SendAsync(new GetAllInternalUsersQuery(1, 2, "pager", "FirstName desc"));
        Assert.True(firstPage.Succeeded);
        Assert.Equal(3, firstPage.TotalCount);
        Assert.Equal(new[] { "Cy", "Bob" }, firstPage.Data.Select(u => u.FirstName));

        var secondPage = await _fixture.SendAsync(new GetAllInternalUsersQuery(2, 2, "pager", "FirstName desc"));
        Assert.Equal("Ann", Assert.Single(secondPage.Data).FirstName);

        // With an empty search term and an empty order, no filter applies, and the seeded admin is
        // among the first 50 rows.
        var all = await _fixture.SendAsync(new GetAllInternalUsersQuery(1, 50, "", ""));
        Assert.Contains(all.Data, u => u.Email == DatabaseFixture.AdminLogin);
    }

    [Fact]
    public async Task External_users_are_found_by_a_word_of_their_name_and_by_registrant_number()
    {
        // A public account is written straight to the database with a known last name and
        // registrant number, so the search has a row to find by either one.
        await _fixture.AddAsync(new PublicAccount
        {
            Login = "quillon@example.net",
            FirstName = "Quillon",
            LastName = "Brackenridge",
            PasswordHash = PasswordHasher.HashPassword("Public#Secret1"),
            IsAccountDisabled = false,
            FkPublicAccountRegistrantId = 7654321,
            CreatedDatetime = DateTime.UtcNow
        });

        // The lowercase term still finds the capitalised last name, so the word search ignores
        // case.
        var byName = await _fixture.SendAsync(new GetExternalUsersBySearchTermQuery("brackenridge"));
        Assert.True(byName.Succeeded, string.Join(", ", byName.Messages));
        Assert.Equal("Quillon", Assert.Single(byName.Data).FirstName);

        // An all-digit term is matched against the registrant number, and the row comes back with
        // RegistrantId set.
        var byNumber = await _fixture.SendAsync(new GetExternalUsersBySearchTermQuery("7654321"));
        Assert.Equal(7654321, Assert.Single(byNumber.Data).RegistrantId);

        Assert.Empty((await _fixture.SendAsync(new GetExternalUsersBySearchTermQuery("nobodyhere"))).Data);
    }

    /// <summary>
    /// Builds an active staff account in organization 1 whose password is hashed with
    /// PasswordHasher and expires 30 days from now; only the login and the names vary between
    /// calls.
    /// </summary>
    private static InternalAccount StaffAccount(string login, string firstName, string lastName) => new()
    {
        Login = login,
        FirstName = firstName,
        LastName = lastName,
        PasswordHash = PasswordHasher.HashPassword("Staff#Secret1"),
        PasswordSalt = string.Empty,
        PasswordExpirationDate = DateTime.UtcNow.AddDays(30),
        CreatedDatetime = DateTime.UtcNow,
        LastLogin = DateTime.UtcNow,
        FkInternalAccountAccountOrgId = 1,
        IsAccountDisabled = false
    };
}
