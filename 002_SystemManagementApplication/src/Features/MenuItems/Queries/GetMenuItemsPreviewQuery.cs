/*
 * Request record asking for a preview of one system's menu. It is keyed only by system id and
 * answered with a Result holding a list of GetMenuItemResponse, the same shape the per-user menu
 * query returns.
 */
using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Interfaces;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Application.Specifications.MenuItems;
using SystemManagement.Application.Specifications.SystemSettings;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.Application.Utilities;
using SystemManagement.Application.Responses.MenuItems;

namespace SystemManagement.Application.Features.MenuItems.Queries
{
    public record GetMenuItemsPreviewQuery : IRequest<Result<List<GetMenuItemResponse>>>
    {
        public int SystemId { get; init; }

        public GetMenuItemsPreviewQuery(int SystemId)
        {
            this.SystemId = SystemId;
        }

        /// <summary>
        /// Lets the record be taken apart into its system id, as a positional record would be.
        /// </summary>
        public void Deconstruct(out int SystemId)
        {
            SystemId = this.SystemId;
        }
    }   
}
