/*
 * Returns every organization as a list of response objects wrapped in a success result, with no
 * filter or paging. The handler reads all AccountOrg rows through the unit of work's repository
 * and maps the whole list with AutoMapper.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Organization;
using SystemManagement.Application.Specifications.Organizations;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Interfaces;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Organization.Queries
{
    public class GetAllOrganizationsQuery : IRequest<Result<List<GetAllOrganizationsResponse>>>
    {
        public GetAllOrganizationsQuery()
        {
        }
    }

    internal class GetAllOrganizationsQueryHandler : IRequestHandler<GetAllOrganizationsQuery, Result<List<GetAllOrganizationsResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IMapper _mapper;

        public GetAllOrganizationsQueryHandler(IUnitOfWork unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<List<GetAllOrganizationsResponse>>> Handle(GetAllOrganizationsQuery request, CancellationToken cancellationToken)
        {
            // There is no try/catch here, so a repository or mapping exception reaches the caller
            // instead of becoming a failed result, while an empty table yields a success holding
            // an empty list.
            List<AccountOrg> orgs = await _unitOfWork.Repository<AccountOrg>().GetAllAsync();

            return await Result<List<GetAllOrganizationsResponse>>.SuccessAsync(_mapper.Map<List<GetAllOrganizationsResponse>>(orgs));
        }
    }
}
