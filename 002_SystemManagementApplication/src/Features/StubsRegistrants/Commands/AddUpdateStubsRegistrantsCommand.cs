/*
 * Creates or updates a StubNorbeNorRegistrant from a command carrying name, address and birth-date
 * fields. An Id of zero means insert: a new entity is filled from the command and added to the
 * repository. Any other Id loads the existing row with StubsRegistrantsByIdSpec and overwrites its
 * fields. Both paths save through a single unit-of-work Commit. On update, no explicit update call
 * is made, so saving depends on Commit persisting changes to the loaded entity. Errors are logged
 * and returned as a failed Result.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel.DataAnnotations;
using SystemManagement.Application.Specifications.StubsRegistrants;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsRegistrants.Commands;

public class AddUpdateStubsRegistrantsCommand : IRequest<IResult>
{
    #region Constructor
    public AddUpdateStubsRegistrantsCommand(
        int id,
        int registrantId,
        string? firstName,
        string? middleName,
        string? lastName,
        string? county,
        string? addressLine1,
        string? addressLine2,
        string? city,
        string? state,
        string? zipCode,
        DateTime? dateOfBirth)
    {
        Id = id;
        RegistrantId = registrantId;
        FirstName = firstName;
        MiddleName = middleName;
        LastName = lastName;
        County = county;
        AddressLine1 = addressLine1;
        AddressLine2 = addressLine2;
        City = city;
        State = state;
        ZipCode = zipCode;
        DateOfBirth = dateOfBirth;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Row key of the registrant: 0 requests a new row, and any other value names the row to
    /// update.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Stored on the entity as FkStubNorbeNorBallotDataRegistrantId, the value checked by
    /// GetNewRegistrantIdQuery.
    /// </summary>
    public int RegistrantId { get; set; }

    public string? FirstName { get; set; }

    public string? MiddleName { get; set; }

    public string? LastName { get; set; }

    public string? County { get; set; }

    public string? AddressLine1 { get; set; }

    public string? AddressLine2 { get; set; }

    public string? City { get; set; }

    public string? State { get; set; }

    public string? ZipCode { get; set; }

    /// <summary>
    /// Nullable. Sending null on an update clears the stored date.
    /// </summary>
    public DateTime? DateOfBirth { get; set; }

    #endregion
}

internal class AddUpdateStubsRegistrantsCommandHandler : IRequestHandler<AddUpdateStubsRegistrantsCommand, IResult>
{

    #region Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<AddUpdateStubsRegistrantsCommand> _logger;

    public AddUpdateStubsRegistrantsCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdateStubsRegistrantsCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    #endregion

    #region Method

    public async Task<IResult> Handle(AddUpdateStubsRegistrantsCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // A fresh entity is the target for the Id 0 path. For a non-zero Id it is replaced by
            // the loaded row.
            StubNorbeNorRegistrant? stubsRegistrant = new StubNorbeNorRegistrant();

            // Attempt to find an existing instance.
            if (command.Id != 0)
            {
                stubsRegistrant = await _unitOfWork.Repository<StubNorbeNorRegistrant>().WithSpecAsync(new StubsRegistrantsByIdSpec(command.Id)); 
                // No row has this Id. The handler fails here, before any field is written or
                // anything is committed.
                if (stubsRegistrant == null)
                {
                    return await Result.FailAsync("Unable to find the registrant data.");
                }
            }

            // Every field is overwritten, so an update must send the full record. For example, an
            // update with MiddleName null erases the stored middle name.
            stubsRegistrant.FkStubNorbeNorBallotDataRegistrantId = command.RegistrantId;
            stubsRegistrant.FirstName = command.FirstName;
            stubsRegistrant.MiddleName = command.MiddleName;
            stubsRegistrant.LastName = command.LastName;
            stubsRegistrant.County = command.County;
            stubsRegistrant.AddressLine1 = command.AddressLine1;
            stubsRegistrant.AddressLine2 = command.AddressLine2;
            stubsRegistrant.City = command.City;
            stubsRegistrant.State = command.State;
            stubsRegistrant.ZipCode = command.ZipCode;
            stubsRegistrant.DateOfBirth = command.DateOfBirth;

            // Only a new entity is added. A loaded entity is changed in place and saved by Commit.
            if (command.Id == 0)
            {
                await _unitOfWork.Repository<StubNorbeNorRegistrant>().AddAsync(stubsRegistrant);                
            }

            // This is the only save point for both paths. Without it, neither the add nor the
            // field changes are persisted.
            await _unitOfWork.Commit(cancellationToken);

            return await Result.SuccessAsync();
        }
        catch (Exception ex)
        {

            _logger.LogError(ex, "Failed to add/update stub registrant");
            return Result.Fail("An error has occured updating stub registrant");
        }
    }
    #endregion
}
