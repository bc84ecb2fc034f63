/*
 * Adds, updates and lists stub elections via MediatR under the api/StubElections prefix, returning
 * results in Ok results. The similarly named StubsElectionsController has its own prefix,
 * api/StubsElections, so their routes do not collide.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.StubElections.Commands;
using SystemManagement.Application.Features.StubElections.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class StubElectionsController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(AddUpdateStubsElectionsCommand))]
    public async Task<IActionResult> AddUpdateStubsElectionsCommand(AddUpdateStubsElectionsCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetAllStubsElectionsQuery))]
    public async Task<IActionResult> GetAllStubsElectionsQuery() => Ok(await mediator.Send(new GetAllStubsElectionsQuery()));
}
