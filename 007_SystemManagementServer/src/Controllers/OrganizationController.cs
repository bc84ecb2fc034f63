/*
 * Serves organization lookups: each POST action sends one MediatR query and returns the handler's
 * result in an Ok result, and the controller keeps no state of its own.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.Organization.Queries;

namespace SystemManagement.Server.Controllers;

/// <summary>
/// No policy is named, so Program's default policy applies: the token must carry AccountType with
/// the value Internal, and a public account's token is refused.
/// </summary>
[ApiController]
[Authorize]
[Route("api/[controller]")]
public class OrganizationController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(GetAllCountyOrganizationsQuery))]
    public async Task<IActionResult> GetAllCountyOrganizationsQuery() => Ok(await mediator.Send(new GetAllCountyOrganizationsQuery()));

    [HttpPost(nameof(GetAllOrganizationsQuery))]
    public async Task<IActionResult> GetAllOrganizationsQuery() => Ok(await mediator.Send(new GetAllOrganizationsQuery()));

    [HttpPost(nameof(GetOrganizationByExternalNameQuery))]
    public async Task<IActionResult> GetOrganizationByExternalNameQuery(GetOrganizationByExternalNameQuery request) => Ok(await mediator.Send(request));
}
