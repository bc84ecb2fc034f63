/*
 * Answers a parameterless MediatR request with every permission read through the unit of work's
 * SystemPermission repository, wrapped in a Result. The handler runs the repository call under a
 * PermissionAllSpec and returns the list as a success. Any exception is logged and returned as a
 * failed Result instead of reaching the caller.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SystemManagement.Application.Specifications.Permission;

namespace SystemManagement.Application.Features.Permissions.Queries;
/// <summary>
/// Has no fields, so every instance is equivalent: sending one asks for the full permission list.
/// </summary>
public class GetAllPermissionsQuery : IRequest<Result<List<GetAllPermissionsResponse>>>
{
}

internal class GetAllPermissionsQueryHandler : IRequestHandler<GetAllPermissionsQuery, Result<List<GetAllPermissionsResponse>>>
{
    private readonly ILogger<GetAllPermissionsQuery> _logger;
    private readonly IUnitOfWork _unitOfWork;

    public GetAllPermissionsQueryHandler(IUnitOfWork unitOfWork, ILogger<GetAllPermissionsQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<List<GetAllPermissionsResponse>>> Handle(GetAllPermissionsQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The generic overload yields GetAllPermissionsResponse items directly, so this
            // handler does no mapping and passes the list to the Result as returned.
            var response = await _unitOfWork.Repository<SystemPermission>()
           .ListWithSpecAsync<GetAllPermissionsResponse>(
                new PermissionAllSpec());

            return await Result<List<GetAllPermissionsResponse>>.SuccessAsync(response);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed GetAllPermissionsQueryHandler");
            return await Result<List<GetAllPermissionsResponse>>.FailAsync("An error occured fetching roles.");
        }
    }
}
