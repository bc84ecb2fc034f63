/*
 * Returns the roles an internal user holds in one system. The handler passes both ids to
 * InternalUserRolesBySystemSpec and lists the matching InternalAccountRole rows projected to
 * GetUserRoleResponse. The list is wrapped in a success result, and an exception is logged and
 * becomes a failed result.
 */
using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.InternalUser.Queries;

/// <summary>
/// Neither id is checked for existence; the result depends only on what the spec matches.
/// </summary>
public record GetUserRolesBySystemQuery(int UserId, int SystemId): IRequest<Result<List<GetUserRoleResponse>>>;

internal class GetUserRolesBySystemQueryHandler : IRequestHandler<GetUserRolesBySystemQuery, Result<List<GetUserRoleResponse>>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetUserRolesBySystemQuery> _logger;
    public GetUserRolesBySystemQueryHandler(IUnitOfWork unitOfWork, ILogger<GetUserRolesBySystemQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    /// <summary>
    /// Query to get roles for a specific user in a specific system
    /// </summary>
    public async Task<Result<List<GetUserRoleResponse>>> Handle(GetUserRolesBySystemQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Whatever list the repository returns, including an empty one, is reported as
            // success.
            return await Result<List<GetUserRoleResponse>>
                .SuccessAsync(await _unitOfWork.Repository<InternalAccountRole>()
                .ListWithSpecAsync<GetUserRoleResponse>(
                    new Specifications.InternalUser.InternalUserRolesBySystemSpec(request.UserId, request.SystemId)));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Failed GetUserRolesBySystemQueryHandler");
            return await Result<List<GetUserRoleResponse>>.FailAsync("An error occured fetching user roles.");
        }
    }
}
