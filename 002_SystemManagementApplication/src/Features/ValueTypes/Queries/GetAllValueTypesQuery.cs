/*
 * Returns every system value type as GetValueTypeResponse items. The empty query class only
 * selects this handler. The handler loads all SystemValueType rows and maps them with AutoMapper,
 * using a map such as the one in ValueTypeMappings.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using SystemManagement.Application.Responses.ValueTypes;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ValueTypes.Queries
{
    public class GetAllValueTypesQuery : IRequest<Result<List<GetValueTypeResponse>>>
    {

    }

    internal class GetAllValueTypesQueryHandler : IRequestHandler<GetAllValueTypesQuery, Result<List<GetValueTypeResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IMapper _mapper;

        public GetAllValueTypesQueryHandler(IUnitOfWork unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// There is no try/catch here, so repository or mapping exceptions reach the caller instead
        /// of becoming a failure Result, and an empty table yields an empty success list.
        /// </summary>
        public async Task<Result<List<GetValueTypeResponse>>> Handle(GetAllValueTypesQuery request, CancellationToken cancellationToken)
        {
            var valuetypes = await _unitOfWork.Repository<SystemValueType>().GetAllAsync();
            return await Result<List<GetValueTypeResponse>>.SuccessAsync(_mapper.Map<List<GetValueTypeResponse>>(valuetypes));
        }
    }
}
