/*
 * Adds or updates one stub election record through MediatR. The command carries the record's
 * fields, and the handler picks a path from the command's Id: an Id of 0 builds a new entity and
 * registers it with AddAsync, while any other Id loads the stored entity through
 * StubsElectionsByIdSpec. Both paths then copy the same fields onto the entity and finish with one
 * Commit on the unit of work. A missing record or any thrown exception ends in a failed IResult
 * rather than an exception reaching the caller.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.StubsElections;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubElections.Commands
{
    /// <summary>
    /// Its Id decides insert or update: 0 inserts, any other value names the record to update.
    /// </summary>
    public class AddUpdateStubsElectionsCommand: IRequest<IResult>
    {
        public AddUpdateStubsElectionsCommand(int id, int electionId, string electionName, string electionType, DateTime electionDate, int externalElectionId, 
                                              DateTime booksClosed, DateTime booksOpened)
        {
            Id = id;
            ElectionId = electionId;
            ElectionName = electionName;
            ElectionType = electionType;
            ElectionDate = electionDate;
            ExternalElectionId = externalElectionId;
            BooksClosed = booksClosed;
            BooksOpened = booksOpened;
        }

        public int Id { get; set; }
        public int ElectionId { get; set; }
        public string ElectionName { get; set; }
        public string ElectionType { get; set; }
        public DateTime ElectionDate { get; set; }
        public int ExternalElectionId { get; set; }
        public DateTime BooksClosed { get; set; }
        public DateTime BooksOpened { get; set; }
    }

    internal class AddUpdateStubsElectionsCommandHandler : IRequestHandler<AddUpdateStubsElectionsCommand, IResult>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<AddUpdateStubsElectionsCommand> _logger;

        public AddUpdateStubsElectionsCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdateStubsElectionsCommand> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        /// <summary>
        /// For example, Id 5 loads record 5, overwrites its fields and commits; Id 0 creates a
        /// fresh entity, fills it, adds it and commits.
        /// </summary>
        public async Task<IResult> Handle(AddUpdateStubsElectionsCommand command, CancellationToken cancellationToken)
        {
            try
            {
                // Starting from a new instance lets the single assignment block below serve both
                // paths; on update this instance is replaced by the loaded one.
                var updateRecord = new StubNorbeNorElection();
                if (command.Id != 0)
                {
                    updateRecord = await _unitOfWork.Repository<StubNorbeNorElection>().WithSpecAsync(
                        new StubsElectionsByIdSpec(id: command.Id));

                    // An unknown Id returns before any field is changed or Commit runs, so nothing
                    // is written.
                    if (updateRecord is null)
                    {
                        return await Result.FailAsync("Unable to find the election data.");
                    }
                }

                // Every field is overwritten on update, so the command must carry full values, not
                // just the changed ones; the entity's own Id is never assigned here.
                updateRecord.FkStubNorbeNorElectionElectionId = command.ElectionId;
                updateRecord.ElectionName = command.ElectionName;
                updateRecord.ElectionType = command.ElectionType;
                updateRecord.ElectionDate = command.ElectionDate;
                updateRecord.ExternalElectionId = command.ExternalElectionId;
                updateRecord.BooksClosed = command.BooksClosed;
                updateRecord.BooksOpened = command.BooksOpened;

                // Only a new entity is added; on the update path no repository method is called,
                // and the changes go out only through the Commit that follows.
                if (command.Id == 0)
                {
                    await _unitOfWork.Repository<StubNorbeNorElection>().AddAsync(updateRecord);
                }

                await _unitOfWork.Commit(cancellationToken);
                return await Result.SuccessAsync();
            }
            catch(Exception ex)
            {
                // Any exception, including one from Commit, is logged in full, while the caller
                // gets only a generic message.
                _logger.LogError(ex, "Failed to add/update stub election");
                return Result.Fail("An error has occured updating stub election");
            }
        }
    }
}
