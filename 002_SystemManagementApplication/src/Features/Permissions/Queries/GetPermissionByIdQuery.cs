/*
 * Looks up one permission by its numeric id and returns it as a GetPermissionByIdResponse inside a
 * Result. The handler queries the SystemPermission repository with a PermissionByIdSpec. A missing
 * row becomes a failure with a not-found message. Any exception is logged and becomes a failure
 * with a generic message.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Application.Specifications.Permission;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.Permissions.Queries;
/// <summary>
/// Positional record, so two queries with the same PermissionId compare equal.
/// </summary>
public record GetPermissionByIdQuery(int PermissionId) : IRequest<Result<GetPermissionByIdResponse>>;

internal class GetPermissionByIdQueryHandler : IRequestHandler<GetPermissionByIdQuery, Result<GetPermissionByIdResponse>>
{
    private readonly ILogger<GetPermissionByIdQuery> _logger;
    private readonly IUnitOfWork _unitOfWork;

    public GetPermissionByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetPermissionByIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<GetPermissionByIdResponse>> Handle(GetPermissionByIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var response = await _unitOfWork.Repository<SystemPermission>().WithSpecAsync<GetPermissionByIdResponse>(
            new PermissionByIdSpec(request.PermissionId)
            );

            // A null from the single-item lookup means no permission matched the id, and it is
            // returned as a failure, not as a success with null data.
            if (response == null)
            {
                return Result<GetPermissionByIdResponse>.Fail("Permission not found");
            }

            return Result<GetPermissionByIdResponse>.Success(response);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetPermissionQuery");
            return Result<GetPermissionByIdResponse>.Fail("An error has occured fetching permission");
        }
    }
}
