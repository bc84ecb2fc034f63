/*
 * Client for value categories by system or by id, and for saving them. Each is a single POST of a
 * query or command through the HttpClient's PostRequestAsync extension, and the server's Result
 * wrapper is returned as is.
 */
using SystemManagement.Application.Features.ValueCategories.Commands;
using SystemManagement.Application.Features.ValueCategories.Queries;
using SystemManagement.Application.Responses.ValueCategories;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class ValueCategoryService(HttpClient http) : IValueCategoryService
{
    public async Task<IResult<List<GetValueCategoriesResponse>>> GetBySystemId(int systemId) =>
        await http.PostRequestAsync<Result<List<GetValueCategoriesResponse>>>(new GetValueCategoriesBySystemIdQuery(systemId));

    public async Task<IResult<GetValueCategoriesResponse>> GetById(int categoryId) =>
        await http.PostRequestAsync<Result<GetValueCategoriesResponse>>(new GetValueCategoryByIdQuery(categoryId));

    /// <summary>
    /// The command is forwarded as given, and the answer carries no data.
    /// </summary>
    public async Task<IResult> Save(AddUpdateValueCategoryCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
