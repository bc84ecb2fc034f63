/*
 * Creates or updates a StubNorbeNorVoterAlert that links a registrant id, a county id, an alert
 * trigger and a unique identifier. An Id of zero builds a new entity and adds it. Any other Id
 * loads the existing row with StubsVoterAlertsByIdSpec, failing if it is absent, and overwrites
 * its fields. Both paths finish with one unit-of-work Commit. Exceptions are logged and returned
 * as a failed Result.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System.ComponentModel.DataAnnotations;
using SystemManagement.Application.Specifications.StubsVoterAlerts;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsVoterAlerts.Commands;

public class AddUpdateStubsVoterAlertsCommand : IRequest<IResult>
{
    #region Constructor
    /// <summary>
    /// The constructor fills only the five stored fields. CountyExternalName and
    /// RegistrantLastFirstMiddle keep their defaults unless set afterwards.
    /// </summary>
    public AddUpdateStubsVoterAlertsCommand(int id, int registrantId, int countyId, string alertTrigger, string uniqueIdentifier)
    {
        Id = id;
        RegistrantId = registrantId;
        CountyId = countyId;
        AlertTrigger = alertTrigger;
        UniqueIdentifier = uniqueIdentifier;
    }

    #endregion

    #region Properties

    public int Id { get; set; }

    public int RegistrantId { get; set; }

    public int CountyId { get; set; }

    public string AlertTrigger { get; set; }

    public string UniqueIdentifier { get; set; }

    public string CountyExternalName { get; set; }

    public string RegistrantLastFirstMiddle { get; set; }
    

    #endregion
}

internal class AddUpdateStubsVoterAlertsCommandHandler : IRequestHandler<AddUpdateStubsVoterAlertsCommand, IResult>
{

    #region Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<AddUpdateStubsVoterAlertsCommand> _logger;

    public AddUpdateStubsVoterAlertsCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdateStubsVoterAlertsCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    #endregion

    #region Method

    public async Task<IResult> Handle(AddUpdateStubsVoterAlertsCommand command, CancellationToken cancellationToken)
    {
        try
        {
            StubNorbeNorVoterAlert? stubNorbeNorVoterAlert = new();

            // Attempt to find an existing instance.
            if (command.Id != 0)
            {
                // This lookup, unlike the others, passes the cancellation token.
                stubNorbeNorVoterAlert = await _unitOfWork.Repository<StubNorbeNorVoterAlert>().WithSpecAsync(new StubsVoterAlertsByIdSpec(command.Id), cancellationToken);
                if (stubNorbeNorVoterAlert == null)
                {
                    return await Result.FailAsync("Unable to find the voter alert data.");
                }
            }

            // The command Id is copied onto the entity key. For a new alert it stays 0, which is
            // what the add check below tests.
            stubNorbeNorVoterAlert.StubNorbeNorVoterAlertId = command.Id;
            stubNorbeNorVoterAlert.FkStubNorbeNorRegistrantRegistrantId = command.RegistrantId;
            stubNorbeNorVoterAlert.FkAccountOrgCountyId = command.CountyId;
            stubNorbeNorVoterAlert.AlertTrigger = command.AlertTrigger;
            stubNorbeNorVoterAlert.UniqueIdentifier = command.UniqueIdentifier;   

            // The entity key tested here equals command.Id after the copy above. For example, Id 0
            // adds the alert, and Id 42 only updates the loaded row.
            if (stubNorbeNorVoterAlert.StubNorbeNorVoterAlertId == 0)
            {
                await _unitOfWork.Repository<StubNorbeNorVoterAlert>().AddAsync(stubNorbeNorVoterAlert);
            }

            // This single save point covers both insert and update. Without it, no change is
            // persisted.
            await _unitOfWork.Commit(cancellationToken);

            return await Result.SuccessAsync();
        }
        catch (Exception ex)
        {

            _logger.LogError(ex, "Failed to add/update stub voter alert");
            return Result.Fail("An error has occured updating stub voter alert");
        }
    }
    #endregion
}
