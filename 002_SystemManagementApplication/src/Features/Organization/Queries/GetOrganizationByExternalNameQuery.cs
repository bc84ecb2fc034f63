/*
 * Declares a MediatR request that carries one external organization name and expects a single
 * GetAllOrganizationsResponse wrapped in a Result.
 */
using SystemManagement.Application.Responses.Organization;
using SystemManagement.Shared.Wrapper;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.Organizations;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Domain.Entities;
using AutoMapper;

namespace SystemManagement.Application.Features.Organization.Queries
{
    public class GetOrganizationByExternalNameQuery : IRequest<Result<GetAllOrganizationsResponse>>
    {
		public GetOrganizationByExternalNameQuery(string externalName)
		{
            // The name is stored exactly as given, with no null, trim or case handling.
            ExternalName = externalName;
		}

		public string ExternalName { get; set; }
    }
}
