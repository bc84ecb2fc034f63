/*
 * Looks up one organization by its external name. The handler passes the request's ExternalName to
 * GetOrganizationByExternalNameSpec, reads a single AccountOrg projected to
 * GetAllOrganizationsResponse, and wraps it in a Result. A found row is a success, and no row is a
 * failure with a not-found message. An exception is logged and reported as a separate failure with
 * its own message.
 */
using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Responses.Organization;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Application.Specifications.Organizations;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Organization.Queries
{
    internal class GetOrganizationByExternalNameHandler : IRequestHandler<GetOrganizationByExternalNameQuery, Result<GetAllOrganizationsResponse>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetOrganizationByExternalNameQuery> _logger;

        public GetOrganizationByExternalNameHandler(IUnitOfWork unitOfWork, ILogger<GetOrganizationByExternalNameQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<GetAllOrganizationsResponse>> Handle(GetOrganizationByExternalNameQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Query the database
                var organization = await _unitOfWork.Repository<Domain.Entities.AccountOrg>().WithSpecAsync<GetAllOrganizationsResponse>(new GetOrganizationByExternalNameSpec(request.ExternalName));

                // Checks for a hit first, so the not-found failure below is reached only when the
                // projection is null.
                if (organization != null)
                {
                    return await Result<GetAllOrganizationsResponse>.SuccessAsync(organization);
                }
                return await Result<GetAllOrganizationsResponse>.FailAsync("Unable to find the organization by the external name.");
            }
            catch (Exception ex)
            {
                // Logs the exception with the handler name, then returns a generic failure so the
                // exception does not propagate to the caller.
                _logger.LogError(ex, "Failed GetOrganizationByExternalNameHandler");
                return await Result<GetAllOrganizationsResponse>.FailAsync("An error occured fetching county org.");
            }
        }
    }
}
