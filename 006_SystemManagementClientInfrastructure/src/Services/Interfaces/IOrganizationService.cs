using SystemManagement.Application.Responses.Organization;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IOrganizationService
{
    Task<IResult<List<GetAllOrganizationsResponse>>> GetAll();
    Task<IResult<List<GetAllOrganizationsResponse>>> GetAllCountyOrgs();
    Task<IResult<GetAllOrganizationsResponse>> GetByExternalName(string externalName);
}
