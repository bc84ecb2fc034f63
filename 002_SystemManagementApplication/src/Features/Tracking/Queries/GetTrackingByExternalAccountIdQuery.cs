/*
 * A MediatR request that carries one external account id and expects a Result wrapping a
 * GetTrackingByExternalAccountIdResponse in reply; the id can also be set after construction.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Tracking;
using SystemManagement.Application.Specifications.ValueCategory;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Tracking.Queries
{
    public class GetTrackingByExternalAccountIdQuery : IRequest<Result<GetTrackingByExternalAccountIdResponse>>
    {
        public GetTrackingByExternalAccountIdQuery(int externalAccountId)
        {
            ExternalAccountId = externalAccountId;
        }

        public int ExternalAccountId { get; set; }
    }
}
