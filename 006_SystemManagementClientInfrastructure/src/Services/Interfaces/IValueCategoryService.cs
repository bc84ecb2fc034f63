using SystemManagement.Application.Features.ValueCategories.Commands;
using SystemManagement.Application.Responses.ValueCategories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IValueCategoryService
{
    Task<IResult<List<GetValueCategoriesResponse>>> GetBySystemId(int systemId);
    Task<IResult<GetValueCategoriesResponse>> GetById(int categoryId);
    Task<IResult> Save(AddUpdateValueCategoryCommand command);
}
