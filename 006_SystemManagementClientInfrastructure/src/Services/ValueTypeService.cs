/*
 * Reads the full list of value types with one POST of GetAllValueTypesQuery and returns the Result
 * wrapper; this class has no filters or saves.
 */
using SystemManagement.Application.Features.ValueTypes.Queries;
using SystemManagement.Application.Responses.ValueTypes;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class ValueTypeService(HttpClient http) : IValueTypeService
{
    public async Task<IResult<List<GetValueTypeResponse>>> GetAll() =>
        await http.PostRequestAsync<Result<List<GetValueTypeResponse>>>(new GetAllValueTypesQuery());
}
