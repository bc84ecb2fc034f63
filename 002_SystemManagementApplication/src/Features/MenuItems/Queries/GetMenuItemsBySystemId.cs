/*
 * Lists the menu items of one system. The query record carries the system id, and its handler
 * passes a MenuItemsBySystemIdSpec to the SystemMenuItem repository. Each row is projected to
 * GetMenuItemsByIdResponse, the same shape the single-item lookup returns. The list comes back
 * wrapped in a Result, and query exceptions are logged and turned into a failed Result instead of
 * propagating.
 */
using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.MenuItems;
using SystemManagement.Application.Interfaces;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Responses.MenuItems;



namespace SystemManagement.Application.Features.MenuItems.Queries
{

    public record GetMenuItemsBySystemIdQuery : IRequest<Result<List<GetMenuItemsByIdResponse>>>
    {
        public int SystemId { get; init; }

        public GetMenuItemsBySystemIdQuery(int SystemId)
        {
            this.SystemId = SystemId;
        }

        public void Deconstruct(out int SystemId)
        {
            SystemId = this.SystemId;
        }
    }

    internal class GetMenuItemsBySystemIdQueryHandler : IRequestHandler<GetMenuItemsBySystemIdQuery, Result<List<GetMenuItemsByIdResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetMenuItemsBySystemIdQuery> _logger;

        public GetMenuItemsBySystemIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetMenuItemsBySystemIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<List<GetMenuItemsByIdResponse>>> Handle(GetMenuItemsBySystemIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Query the database
                var menuItems = await _unitOfWork.Repository<Domain.Entities.SystemMenuItem>()
                    .ListWithSpecAsync<GetMenuItemsByIdResponse>(new MenuItemsBySystemIdSpec(request.SystemId));

                // Only null is treated as failure. A system with no menu items yields an empty
                // list, which passes this check and is returned as a success.
                if (menuItems == null)
                {
                    return await Result<List<GetMenuItemsByIdResponse>>.FailAsync("An error occurred getting the menu items for the system id.");
                }

                return await Result<List<GetMenuItemsByIdResponse>>.SuccessAsync(menuItems);
            }
            catch (Exception ex)
            {
                // The exception goes only to the log, and the caller sees just the generic
                // message.
                _logger.LogError(ex, "Failed GetMenuItemsBySystemIdQueryHandler");
                return await Result<List<GetMenuItemsByIdResponse>>.FailAsync("An error occured fetching menu items for system.");
            }
        }
    }
}
