/*
 * Adds or updates a ballot data record, using the id in the command to choose between them. An id
 * of zero starts from a new entity. Any other id loads the existing row and fails if it is absent.
 * The same five fields from the command are then copied onto the entity, which is registered for
 * insert only when it is new. Both paths end in one Commit, and exceptions are logged and returned
 * as a failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.StubsBallotData;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsBallotData.Commands;

internal class AddUpdateStubsBallotDataCommandHandler : IRequestHandler<AddUpdateStubsBallotDataCommand, IResult>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<AddUpdateStubsBallotDataCommand> _logger;

    public AddUpdateStubsBallotDataCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdateStubsBallotDataCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<IResult> Handle(AddUpdateStubsBallotDataCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // This new instance is kept only when Id is zero; otherwise it is replaced by the
            // loaded row.
            StubNorbeNorBallotData data = new StubNorbeNorBallotData();
            if (command.Id != 0)
            {
                // A non-zero id that matches no row stops here, before any field is written.
                data = await _unitOfWork.Repository<StubNorbeNorBallotData>().WithSpecAsync(new StubsBallotDataByIdSpec(command.Id));
                if (data == null)
                {
                    return await Result.FailAsync("Unable to find the ballot data data.");
                }
            }


            // Every field is overwritten on update too, so the command must carry the full set of
            // values and not just the changes.
            data.FkStubNorbeNorBallotDataStubNorbeNorElectionId = command.ElectionId;
            data.FkStubNorbeNorBallotDataBallotDataId = command.DataId;
            data.FkStubNorbeNorBallotDataRegistrantId = command.RegistrantId;
            data.BallotStatus = command.Status;
            data.BallotStatusReason = command.StatusReason;


            // Existing rows are not added again; their edits are saved by the Commit below, with
            // no separate update call.
            if (command.Id == 0)
            {
                await _unitOfWork.Repository<StubNorbeNorBallotData>().AddAsync(data);
            }

            // The generated id of a new row is not returned, and the result carries no data.
            await _unitOfWork.Commit(cancellationToken);
            return await Result.SuccessAsync();

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to add/update stub ballot data");
            return Result.Fail("An error has occured updating stub ballot data");
        }
    }
}
