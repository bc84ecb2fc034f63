/*
 * Loads every StubNorbeNorRegistrant row, maps them to StubsRegistrantResponse with AutoMapper,
 * and returns the list sorted by the response's LastFirstMiddle value in a successful Result. The
 * query has no parameters and no try/catch, so repository or mapping exceptions propagate to the
 * caller.
 */
using AutoMapper;
using MediatR;
using System.Collections.Generic;
using System.Linq;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsRegistrants.Queries;

public class GetAllStubsRegistrantsQuery : IRequest<Result<List<StubsRegistrantResponse>>>
{
}

internal class GetAllStubsRegistrantsQueryHandler : IRequestHandler<GetAllStubsRegistrantsQuery, Result<List<StubsRegistrantResponse>>>
{

    #region Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly IMapper _mapper;

    public GetAllStubsRegistrantsQueryHandler(IUnitOfWork unitOfWork, IMapper mapper)
    {
        _unitOfWork = unitOfWork;
        _mapper = mapper;
    }

    #endregion

    #region Method

    public async Task<Result<List<StubsRegistrantResponse>>> Handle(GetAllStubsRegistrantsQuery request, CancellationToken cancellationToken)
    {
        var stubsRegistrants = await _unitOfWork.Repository<StubNorbeNorRegistrant>().GetAllAsync();

        IEnumerable<StubsRegistrantResponse>? stubsRegistrantsResp = _mapper.Map<List<StubsRegistrantResponse>>(stubsRegistrants);

        // LastFirstMiddle is read from the mapped response, not the entity. Ordering is done in
        // memory with the default culture-sensitive string comparer.
        return await Result<List<StubsRegistrantResponse>>.SuccessAsync(stubsRegistrantsResp.OrderBy(md => md.LastFirstMiddle).ToList());
    }

    #endregion
}
