/*
 * Returns the roles defined for one system as GetRolesBySystemResponse items wrapped in a Result.
 * The handler queries the SystemRole repository with a RolesBySystemSpec built from the request's
 * SystemId. Any exception is logged and answered with a failure carrying a generic message.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Role;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SystemManagement.Application.Specifications.Role;

namespace SystemManagement.Application.Features.Role.Queries
{
    internal class GetRolesBySystemQueryHandler: IRequestHandler<GetRolesBySystemQuery, Result<List<GetRolesBySystemResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetRolesBySystemQuery> _logger;

        public GetRolesBySystemQueryHandler(IUnitOfWork unitOfWork, ILogger<GetRolesBySystemQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<List<GetRolesBySystemResponse>>> Handle(GetRolesBySystemQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Unlike the permissions-by-system handler, this passes the list on as returned,
                // without substituting an empty list for null.
                var result = await _unitOfWork.Repository<SystemRole>().ListWithSpecAsync<GetRolesBySystemResponse>(new RolesBySystemSpec(request.SystemId));
                return await Result<List<GetRolesBySystemResponse>>.SuccessAsync(result);
            }
            catch (Exception e)
            {
                // The exception object goes to the log, so its details are kept there while the
                // caller sees only the generic message.
                _logger.LogError(e, $"Failed GetRolesBySystemQueryHandler");
                return await Result<List<GetRolesBySystemResponse>>.FailAsync("An error occured fetching roles.");
            }

        }
    }
}
