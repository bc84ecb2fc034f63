/*
 * Serves a paged list of internal accounts that can be searched and sorted. The query carries the
 * page, the search text and the sort fields. The handler filters accounts through
 * InternalUserFilterSpec, can order them by a dynamic LINQ string built by GetOrdering, turns each
 * entity into a response row and pages the result. Any exception is logged and becomes an empty
 * page instead of being thrown.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Extensions;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.InternalUser.Queries;

public class GetAllInternalUsersQuery : IRequest<PaginatedResult<GetAllInternalUsersPagedResponse>>
{
    public int PageNumber { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public string? SearchString { get; set; }
    public string[]? OrderBy { get; set; }

    public GetAllInternalUsersQuery(int pageNumber, int pageSize, string searchString, string[] orderBy)
    {
        PageNumber = pageNumber;
        PageSize = pageSize;
        SearchString = searchString;
        OrderBy = orderBy;
    }

    /// <summary>
    /// Accepts sort fields as one comma-separated string, e.g. "Id desc,LastName" becomes ["Id
    /// desc", "LastName"]. A null or whitespace string leaves OrderBy null, so the handler does no
    /// sorting.
    /// </summary>
    public GetAllInternalUsersQuery(int pageNumber, int pageSize, string searchString, string orderBy)
    {
        PageNumber = pageNumber;
        PageSize = pageSize;
        SearchString = searchString;
        if (!string.IsNullOrWhiteSpace(orderBy))
            OrderBy = orderBy.Split(',');
    }
}

internal class GetAllInternalUsersQueryHandler : IRequestHandler<GetAllInternalUsersQuery, PaginatedResult<GetAllInternalUsersPagedResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetAllInternalUsersQuery> _logger;

    public GetAllInternalUsersQueryHandler(IUnitOfWork unitOfWork,
        ILogger<GetAllInternalUsersQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<PaginatedResult<GetAllInternalUsersPagedResponse>> Handle(GetAllInternalUsersQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Projection applied after filtering and sorting. A null MFA flag reads as false, a
            // null disabled flag reads as disabled, and a missing or past expiration date counts
            // as expired.
            Expression<Func<InternalAccount, GetAllInternalUsersPagedResponse>> selector = e => new GetAllInternalUsersPagedResponse
            {
                Id = e.InternalAccountId,
                Email = e.Login,
                FirstName = e.FirstName,
                LastName = e.LastName,
                IsMfaEnabled = e.IsMfaEnabled == true ? true : false,
                IsAccountDisabled = e.IsAccountDisabled ?? true,
                IsPasswordExpired = (e.PasswordExpirationDate == null || e.PasswordExpirationDate <= DateTime.UtcNow) ? true : false
            };

            PaginatedResult<GetAllInternalUsersPagedResponse> users = null;
            var filteredSpec = new InternalUserFilterSpec(request.SearchString);

            if (request.OrderBy == null || !request.OrderBy.Any())
            {
                // Query the results as normal if no sort field is request
                users = await _unitOfWork.Repository<InternalAccount>()
                    .Specify(filteredSpec)
                    .Select(selector)
                    .ToPaginatedListAsync(request.PageNumber, request.PageSize);
            }
            else
            {
                // Sorting runs on InternalAccount before Select, so the dynamic LINQ string must
                // name entity properties, not response properties; GetOrdering does that
                // translation.
                var orderBy = GetOrdering(request.OrderBy);

                users = await _unitOfWork.Repository<InternalAccount>()
                    .Specify(filteredSpec)
                    .OrderBy(orderBy)
                    .Select(selector)
                    .ToPaginatedListAsync(request.PageNumber, request.PageSize);
            }

            return users;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetAllUsersQuery");
            // Failures come back as an empty page with no error message, logged only through the
            // logger above.
            return new PaginatedResult<GetAllInternalUsersPagedResponse>(new List<GetAllInternalUsersPagedResponse>());
        }
    }

    /// <summary>
    /// Looks up the actual propery name and replaces the string i.e Id becomes InternalAccountId
    /// </summary>
    private string GetOrdering(string[] orderBy)
    {
        // Rewrites the caller's array in place, so request.OrderBy holds the translated names
        // afterwards. Replace swaps every case-insensitive match, e.g. "id desc" becomes
        // "InternalAccountId desc". IsPasswordExpired maps to the entity property
        // PasswordExpirationDate because the flag itself exists only in the projection.
        for (var i = 0; i < orderBy.Length; i++)
        {

            if (orderBy[i].StartsWith("Id", StringComparison.OrdinalIgnoreCase))
                orderBy[i] = orderBy[i].Replace("Id", "InternalAccountId", StringComparison.OrdinalIgnoreCase);
            else if (orderBy[i].StartsWith("IsPasswordExpired", StringComparison.OrdinalIgnoreCase))
                orderBy[i] = orderBy[i].Replace("IsPasswordExpired", "PasswordExpirationDate", StringComparison.OrdinalIgnoreCase);
        }

        return string.Join(",", orderBy);
    }
}
