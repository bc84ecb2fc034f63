using SystemManagement.Application.Features.MenuItems.Commands;
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IMenuItemService
{
    Task<IResult<List<GetMenuItemResponse>>> GetByUser(int userId, string authToken);
    Task<IResult<List<GetMenuItemsByIdResponse>>> GetBySystem(int systemId);
    Task<IResult<GetMenuItemsByIdResponse>> GetById(int menuItemId);
    Task<IResult<List<GetMenuItemResponse>>> GetPreviewMenuItems(int systemId);
    Task<IResult> Save(AddUpdateMenuItemCommand command);
}
