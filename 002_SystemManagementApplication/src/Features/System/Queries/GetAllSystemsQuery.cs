/*
 * Answers a MediatR query for every System entity: the handler loads all rows through the unit of
 * work's generic repository, orders them by InternalName, maps them with AutoMapper and wraps the
 * list in a success result.
 */
using AutoMapper;
using MediatR;
using SystemManagement.Application.Responses.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.System.Queries;

public class GetAllSystemsQuery : IRequest<Result<List<GetAllSystemsResponse>>>;

internal class GetAllSystemsQueryHandler(IUnitOfWork unitOfWork, IMapper mapper) : IRequestHandler<GetAllSystemsQuery, Result<List<GetAllSystemsResponse>>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly IMapper _mapper = mapper;

    public async Task<Result<List<GetAllSystemsResponse>>> Handle(GetAllSystemsQuery request,
        CancellationToken cancellationToken)
    {
        List<Domain.Entities.System> systems = await _unitOfWork.Repository<SystemManagement.Domain.Entities.System>().GetAllAsync();
        // Ordering happens in memory after the full load, and the ordered sequence, not the loaded
        // list, is what gets mapped.
        return await Result<List<GetAllSystemsResponse>>.SuccessAsync(_mapper.Map<List<GetAllSystemsResponse>>(systems.OrderBy(a => a.InternalName)));
    }
}
