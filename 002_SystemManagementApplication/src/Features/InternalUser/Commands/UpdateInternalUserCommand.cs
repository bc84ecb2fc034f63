/*
 * Carries the fields for updating an internal account: names, roles, organization, tracking id,
 * MFA settings, the disabled flag and the selected system.
 */
namespace SystemManagement.Application.Features.InternalUser.Commands;

public class UpdateInternalUserCommand : IRequest<IResult>
{
    public int UserId { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public bool IsMfaEnabled { get; set; }
    /// <summary>
    /// RoleIds is a set, so repeated role ids collapse to one. It starts empty rather than null.
    /// </summary>
    public HashSet<int> RoleIds { get; set; } = new();
    public int OrganizationId { get; set; }
    public int TrackingId { get; set; }
    public bool IsAccountDisabled { get; set; }
    public InternalUserMfaEnums.MfaTypes MfaType { get; set; }
    public int SelectedSystemId { get; set; }
}
