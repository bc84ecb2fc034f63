/*
 * Loads every StubNorbeNorElection row through the unit of work's generic repository, maps the
 * whole set to StubsElectionsResponse objects with AutoMapper, and returns them sorted by Name in
 * a successful Result. The query carries no parameters. There is no try/catch, so an exception
 * from the repository or the mapper reaches the MediatR caller instead of becoming a failed
 * Result.
 */
using AutoMapper;
using MediatR;
using System.Collections.Generic;
using System.Linq;
using SystemManagement.Application.Responses.StubsElections;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubElections.Queries;

public class GetAllStubsElectionsQuery : IRequest<Result<List<StubsElectionsResponse>>>
{
}

internal class GetAllStubsElectionsQueryHandler : IRequestHandler<GetAllStubsElectionsQuery, Result<List<StubsElectionsResponse>>>
{

    #region Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly IMapper _mapper;

    public GetAllStubsElectionsQueryHandler(IUnitOfWork unitOfWork, IMapper mapper)
    {
        _unitOfWork = unitOfWork;
        _mapper = mapper;
    }

    #endregion

    #region Method

    public async Task<Result<List<StubsElectionsResponse>>> Handle(GetAllStubsElectionsQuery request, CancellationToken cancellationToken)
    {
        var stubsElections = await _unitOfWork.Repository<StubNorbeNorElection>().GetAllAsync();

        IEnumerable<StubsElectionsResponse>? stubsElectionsResp = _mapper.Map<List<StubsElectionsResponse>>(stubsElections);

        // Sorting happens in memory after mapping, using the default string comparer, so any null
        // Name comes first.
        return await Result<List<StubsElectionsResponse>>.SuccessAsync(stubsElectionsResp.OrderBy(md => md.Name).ToList());
    }

    #endregion
}
