/*
 * Loads all menu items of one system and returns them in the form MenuItemHelper.GetMenuItems
 * produces. The handler lists the SystemMenuItem entities through MenuItemsBySystemIdSpec and
 * passes them to a MenuItemHelper that shares the handler's unit of work, then wraps the result. A
 * null list or any exception gives a failed result.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Application.Specifications.MenuItems;
using SystemManagement.Application.Utilities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.MenuItems.Queries;

internal class GetMenuItemsPreviewQueryHandler : IRequestHandler<GetMenuItemsPreviewQuery, Result<List<GetMenuItemResponse>>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetMenuItemsPreviewQuery> _logger;
    private readonly MenuItemHelper _menuItemHelper;

    public GetMenuItemsPreviewQueryHandler(IUnitOfWork unitOfWork,
        ILogger<GetMenuItemsPreviewQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
        // The helper is given this handler's unit of work instance, so its reads go through the
        // same unit of work.
        _menuItemHelper = new MenuItemHelper(_unitOfWork);
    }

    public async Task<Result<List<GetMenuItemResponse>>> Handle(GetMenuItemsPreviewQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var menuItems = await _unitOfWork.Repository<Domain.Entities.SystemMenuItem>()
                .ListWithSpecAsync(new MenuItemsBySystemIdSpec(request.SystemId));

            // An empty list is not null, so a system with no items reaches the helper rather than
            // failing here.
            if (menuItems == null)
                return await Result<List<GetMenuItemResponse>>.FailAsync($"An error occurred getting the menu items for the system id.");

            var formattedMenuItems = await _menuItemHelper.GetMenuItems(menuItems);

            return Result<List<GetMenuItemResponse>>.Success(formattedMenuItems);
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Failed {nameof(GetMenuItemsPreviewQueryHandler)}");
            return await Result<List<GetMenuItemResponse>>.FailAsync($"An error occured fetching menu items for system.");
        }
    }
}
