/*
 * Defines a parameterless MediatR request and a handler that return the AccountOrg rows selected
 * by GetAllCountyOrganizationsWithIsCountyFlagSpec, already projected into response objects. The
 * handler gets the AccountOrg repository from the unit of work, runs the spec, and wraps the list
 * in a success result. Any exception is logged and turned into a failed result rather than
 * rethrown, so callers must check the result's status.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Organization;
using SystemManagement.Application.Specifications.Organizations;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Organization.Queries
{
    public class GetAllCountyOrganizationsQuery : IRequest<Result<List<GetAllOrganizationsResponse>>>
    {
        public GetAllCountyOrganizationsQuery()
        {
        }
    }

    internal class GetAllCountyOrganizationsQueryHandler : IRequestHandler<GetAllCountyOrganizationsQuery, Result<List<GetAllOrganizationsResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetAllCountyOrganizationsQuery> _logger;

        public GetAllCountyOrganizationsQueryHandler(IUnitOfWork unitOfWork, ILogger<GetAllCountyOrganizationsQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<List<GetAllOrganizationsResponse>>> Handle(GetAllCountyOrganizationsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Projection to GetAllOrganizationsResponse happens inside the repository call, so
                // no mapper is injected here. The filtering rule lives entirely in the spec, and
                // an empty list still comes back as success.
                var orgs = await _unitOfWork.Repository<AccountOrg>().ListWithSpecAsync<GetAllOrganizationsResponse>(new GetAllCountyOrganizationsWithIsCountyFlagSpec());

                return await Result<List<GetAllOrganizationsResponse>>.SuccessAsync(orgs);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed GetAllCountyOrganizationsQueryHandler");
                // Callers see only this generic message, while the exception details go to the
                // log.
                return await Result<List<GetAllOrganizationsResponse>>.FailAsync("An error occured fetching county orgs.");
            }
        }
    }
}
