/*
 * Read-only client for organizations. Each method posts a query object through the HttpClient's
 * PostRequestAsync extension and returns the server's Result wrapper unchanged, and no command or
 * save goes through this class.
 */
using SystemManagement.Application.Features.Organization.Queries;
using SystemManagement.Application.Responses.Organization;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class OrganizationService(HttpClient http) : IOrganizationService
{
    public async Task<IResult<List<GetAllOrganizationsResponse>>> GetAll() =>
        await http.PostRequestAsync<Result<List<GetAllOrganizationsResponse>>>(new GetAllOrganizationsQuery());

    /// <summary>
    /// Returns the same response shape as GetAll, and only the query type differs. This method does
    /// no narrowing to county organizations itself.
    /// </summary>
    public async Task<IResult<List<GetAllOrganizationsResponse>>> GetAllCountyOrgs() =>
        await http.PostRequestAsync<Result<List<GetAllOrganizationsResponse>>>(new GetAllCountyOrganizationsQuery());

    /// <summary>
    /// Looks up one organization by its external name string, passed through as given.
    /// </summary>
    public async Task<IResult<GetAllOrganizationsResponse>> GetByExternalName(string externalName) =>
        await http.PostRequestAsync<Result<GetAllOrganizationsResponse>>(new GetOrganizationByExternalNameQuery(externalName));
}
