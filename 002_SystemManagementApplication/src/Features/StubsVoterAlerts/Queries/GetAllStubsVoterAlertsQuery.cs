/*
 * Returns every voter alert stub as a list of response objects. The handler fetches the rows
 * through a specification on the unit of work's repository, maps them with AutoMapper, sorts them
 * by Id with the highest first, and wraps the list in a successful Result. No failure result is
 * built here.
 */
using AutoMapper;
using MediatR;
using SystemManagement.Application.Responses.StubsVoterAlerts;
using SystemManagement.Application.Specifications.StubsVoterAlerts;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsVoterAlerts.Queries
{
    /// <summary>
    /// Carries no filter, so every request asks for the full list.
    /// </summary>
    public class GetAllStubsVoterAlertsQuery : IRequest<Result<List<StubsVoterAlertResponse>>>
    {
        public GetAllStubsVoterAlertsQuery()
        {
        }
    }


    internal class GetAllStubsVoterAlertsQueryHandler : IRequestHandler<GetAllStubsVoterAlertsQuery, Result<List<StubsVoterAlertResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IMapper _mapper;

        public GetAllStubsVoterAlertsQueryHandler(IUnitOfWork unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }


        public async Task<Result<List<StubsVoterAlertResponse>>> Handle(GetAllStubsVoterAlertsQuery request, CancellationToken cancellationToken)
        {
            var voterAlerts = await _unitOfWork.Repository<StubNorbeNorVoterAlert>().ListWithSpecAsync<StubsVoterAlertResponse>(new StubsVoterAlertsAllSpec(), cancellationToken);

            // Sorting happens in memory after mapping, so callers get the list ordered by Id from
            // highest down whatever order the repository returned; ids 3, 9, 5 come out as 9, 5,
            // 3.
            var result = _mapper.Map<List<StubsVoterAlertResponse>>(voterAlerts).OrderByDescending(md => md.Id).ToList();

            return await Result<List<StubsVoterAlertResponse>>.SuccessAsync(result);
        }
    }
}
