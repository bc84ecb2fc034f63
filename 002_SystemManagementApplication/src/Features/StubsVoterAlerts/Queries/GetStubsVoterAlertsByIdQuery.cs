/*
 * Declares a MediatR request that carries one Id and expects a single StubsVoterAlertResponse
 * wrapped in a Result.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.StubsVoterAlerts;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsVoterAlerts.Queries
{
    public record GetStubsVoterAlertsByIdQuery(int Id) : IRequest<Result<StubsVoterAlertResponse>>;
}
