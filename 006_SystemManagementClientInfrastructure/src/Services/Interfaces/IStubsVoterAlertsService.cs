using SystemManagement.Application.Features.StubsVoterAlerts.Commands;
using SystemManagement.Application.Responses.StubsVoterAlerts;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IStubsVoterAlertsService
{
    Task<IResult<List<StubsVoterAlertResponse>>> GetAll();
    Task<IResult<StubsVoterAlertResponse>> GetById(int id);
    Task<IResult> Save(AddUpdateStubsVoterAlertsCommand command);
}
