/*
 * Carries a free-text search term for a request that returns a Result holding a list of
 * external-user search responses. The term is stored exactly as passed, with no trimming, null
 * check or length limit.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using MediatR;
using SystemManagement.Application.Responses.ExternalUser;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Features.ExternalUser.Queries
{
    public class GetExternalUsersBySearchTermQuery : IRequest<Result<List<GetExternalUsersBySearchTermResponse>>>
    {
        public string Term { get; set; }

        public GetExternalUsersBySearchTermQuery(string term)
        {
            Term = term;
        }
    }
}
