/*
 * Looks up one role by id through MediatR. The handler applies RoleByIdSpec to the SystemRole
 * repository and projects the row straight to GetRoleByIdResponse. It can end in three ways:
 * success with the role, a "Role not found" failure when the lookup returns null, or a generic
 * failure after logging a thrown exception. In each case the caller receives a Result rather than
 * null or an exception.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Role;
using SystemManagement.Application.Specifications.Role;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Role.Queries;

public class GetRoleByIdQuery : IRequest<Result<GetRoleByIdResponse>>
{
    public int RoleId { get; set; }

    public GetRoleByIdQuery(int roleId)
    {
        RoleId = roleId;
    }
}

internal class GetRoleByIdQueryHandler : IRequestHandler<GetRoleByIdQuery, Result<GetRoleByIdResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetRoleByIdQuery> _logger;

    public GetRoleByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetRoleByIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<GetRoleByIdResponse>> Handle(GetRoleByIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            GetRoleByIdResponse role = await _unitOfWork.Repository<SystemRole>()
                      .WithSpecAsync<GetRoleByIdResponse>(new RoleByIdSpec(request.RoleId));

            // A null projection means no role matched the id, and it is reported as a failure
            // rather than as success with null data.
            if (role == null)
            {
                return Result<GetRoleByIdResponse>.Fail("Role not found");
            }

            return Result<GetRoleByIdResponse>.Success(role);
        }
        catch (Exception ex)
        {
            // The exception is kept only in the log, and the caller sees just the generic message
            // below.
            _logger.LogError(ex, "GetRoleQuery");
            return Result<GetRoleByIdResponse>.Fail("An error has occured fetching role");
        }
    }
}
