/*
 * Carries the values for adding or updating one stub ballot data record as a MediatR request that
 * answers with an IResult. It holds data only; it does no work of its own.
 */
using MediatR;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsBallotData.Commands
{
    public class AddUpdateStubsBallotDataCommand: IRequest<IResult>
    {
        /// <summary>
        /// Every value is supplied through the constructor, which copies each argument into its
        /// property.
        /// </summary>
        public AddUpdateStubsBallotDataCommand(int id, int electionId, int registrantId, int dataId, string status, string statusReason)
        {
            Id = id;
            ElectionId = electionId;
            RegistrantId = registrantId;
            DataId = dataId;
            Status = status;
            StatusReason = statusReason;
        }   

        public int Id { get; set; }
        public int ElectionId { get; set; }
        public int RegistrantId { get; set; }
        public int DataId { get; set; }
        public string Status { get; set; }
        public string StatusReason { get; set; }
    }

}
