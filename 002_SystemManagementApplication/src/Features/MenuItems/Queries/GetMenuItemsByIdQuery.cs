/*
 * Fetches one menu item by id through MediatR: the query record carries the id, and the handler
 * loads the matching SystemMenuItem projected into a GetMenuItemsByIdResponse via
 * MenuItemByIdSpec, wrapping the outcome in a Result. A missing row and any thrown exception both
 * end in a failed Result, but only the exception is logged.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Application.Specifications.MenuItems;
using Ardalis.Specification;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Utilities;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Specifications.RolePermission;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Application.Specifications.SystemSettings;

namespace SystemManagement.Application.Features.MenuItems.Queries
{
    public record GetMenuItemsByIdQuery : IRequest<Result<GetMenuItemsByIdResponse>>
    {
        public int Id { get; init; }

        /// <summary>
        /// The explicit constructor and Deconstruct give the record positional use, so `new
        /// GetMenuItemsByIdQuery(5)` and `var (id) = query` both work.
        /// </summary>
        public GetMenuItemsByIdQuery(int Id)
        {
            this.Id = Id;
        }

        public void Deconstruct(out int Id)
        {
            Id = this.Id;
        }
    }

    internal class GetMenuItemsByIdQueryHandler : IRequestHandler<GetMenuItemsByIdQuery, Result<GetMenuItemsByIdResponse>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetMenuItemsByIdQuery> _logger;

        public GetMenuItemsByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetMenuItemsByIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<GetMenuItemsByIdResponse>> Handle(GetMenuItemsByIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Query the database
                var menuItem = await _unitOfWork.Repository<Domain.Entities.SystemMenuItem>()
                    .WithSpecAsync<GetMenuItemsByIdResponse>(new MenuItemByIdSpec(request.Id));

                // A null projection means no menu item matched the id; this returns a failed
                // Result without writing a log entry.
                if (menuItem == null)
                {
                    return await Result<GetMenuItemsByIdResponse>.FailAsync("An error occurred getting the menu item.");
                }

                return await Result<GetMenuItemsByIdResponse>.SuccessAsync(menuItem);
            }
            catch (Exception ex)
            {
                // Any exception from the repository call is logged here and turned into a failed
                // Result, so callers get a Result instead of an exception.
                _logger.LogError(ex, "Failed GetMenuItemsByIdQueryHandler");
                return await Result<GetMenuItemsByIdResponse>.FailAsync("An error occured fetching menu item.");
            }
        }
    }
}
