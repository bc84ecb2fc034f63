/*
 * Checks that UpdateInternalUserCommand matches a user's existing role links by the role each link
 * points to, not by the link's own id. The setup gives the user one link to Administrator whose
 * link id equals the id of a new Reviewer role. It then saves Reviewer as the user's only role. If
 * links were matched by link id, the Administrator link would be kept as if it were Reviewer, and
 * the assert on a single Reviewer role would fail.
 */
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Features.InternalUser.Queries;
using SystemManagement.Application.Features.Role.Queries;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Tests.Infrastructure;

/// <summary>
/// The rule the Edit user page's role chips rest on: a user's roles are saved by role id.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class UserRoleTests(DatabaseFixture fixture)
{
    [Fact]
    public async Task Saving_a_users_roles_matches_them_by_role_id_even_when_a_link_id_equals_the_role_asked_for()
    {
        // Ids far above the sequences: the user's Administrator link has the id of the role asked for.
        const int reviewerId = 900_001;
        var now = DateTime.UtcNow;
        // The Administrator role's id is read from the seed by name instead of being written into
        // the test.
        var administratorId = (await fixture.SendAsync(new GetRolesBySystemQuery(1))).Data.Single(r => r.Name == "Administrator").Id;
        await fixture.AddAsync(new SystemRole { SystemRoleId = reviewerId, RoleName = "Reviewer", FkSystemRoleSystemId = 1, IsRoleStatus = true, CreatedDate = now, ModifiedDate = now });
        var account = new InternalAccount
        {
            Login = "lin.link@example.org", FirstName = "Lin", LastName = "Link", PasswordHash = "-", PasswordSalt = string.Empty,
            CreatedDatetime = now, LastLogin = now, FkInternalAccountAccountOrgId = 1, IsAccountDisabled = false
        };
        // The link's own id is reviewerId while the link points to Administrator; this clash is
        // the case under test.
        account.InternalAccountRoles.Add(new InternalAccountRole { InternalAccountRoleId = reviewerId, FkInternalAccountRoleSystemRoleId = administratorId, CreatedDate = now, ModifiedDate = now });
        await fixture.AddAsync(account);

        // InternalAccountId is read after AddAsync, so the user id sent here relies on the save
        // filling the generated key into the entity.
        var saved = await fixture.SendAsync(new UpdateInternalUserCommand
        {
            UserId = account.InternalAccountId, FirstName = "Lin", LastName = "Link", OrganizationId = 1, RoleIds = [reviewerId], SelectedSystemId = 1
        });

        Assert.True(saved.Succeeded, string.Join(", ", saved.Messages));
        var roles = await fixture.SendAsync(new GetUserRolesBySystemQuery(account.InternalAccountId, 1));
        // Exactly one role is left, and it is Reviewer, so the Administrator link was removed and
        // Reviewer was added.
        Assert.Equal(reviewerId, Assert.Single(roles.Data).RoleId);
    }
}
