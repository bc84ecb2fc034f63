/*
 * Serves stub ballot data: one command saves a record, and five queries fetch all records or
 * select them by id, election, registrant, or registrant and election together. Each action sends
 * its request through MediatR and returns the handler's answer in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.StubsBallotData.Commands;
using SystemManagement.Application.Features.StubsBallotData.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class StubsBallotDataController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// Program turns off MVC's implicit required check for non-nullable strings, so a body missing
    /// a string member still reaches MediatR, where the request's validator checks it.
    /// </summary>
    [HttpPost(nameof(AddUpdateStubsBallotDataCommand))]
    public async Task<IActionResult> AddUpdateStubsBallotDataCommand(AddUpdateStubsBallotDataCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetAllStubsBallotDataQuery))]
    public async Task<IActionResult> GetAllStubsBallotDataQuery() => Ok(await mediator.Send(new GetAllStubsBallotDataQuery()));

    [HttpPost(nameof(GetStubsBallotDataByElectionIdQuery))]
    public async Task<IActionResult> GetStubsBallotDataByElectionIdQuery(GetStubsBallotDataByElectionIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetStubsBallotDataByIdQuery))]
    public async Task<IActionResult> GetStubsBallotDataByIdQuery(GetStubsBallotDataByIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetStubsBallotDataByRegistrantIdElectionIdQuery))]
    public async Task<IActionResult> GetStubsBallotDataByRegistrantIdElectionIdQuery(GetStubsBallotDataByRegistrantIdElectionIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetStubsBallotDataByRegistrantIdQuery))]
    public async Task<IActionResult> GetStubsBallotDataByRegistrantIdQuery(GetStubsBallotDataByRegistrantIdQuery request) => Ok(await mediator.Send(request));
}
