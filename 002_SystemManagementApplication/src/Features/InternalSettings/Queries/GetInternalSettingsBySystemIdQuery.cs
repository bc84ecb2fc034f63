/*
 * Returns the internal settings of one system as a list of response objects wrapped in a Result.
 * The handler runs a by-system-id specification through the unit of work's repository and asks for
 * the response type directly. A null list and any exception both become failed results, and the
 * exception is logged.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.InternalSettings;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;

namespace SystemManagement.Application.Features.InternalSettings.Queries;

public record GetInternalSettingsBySystemIdQuery(int SystemId) : IRequest<Result<List<GetInternalSettingsResponse>>>
{ }

internal class GetInternalSettingsBySystemIdQueryHandler : IRequestHandler<GetInternalSettingsBySystemIdQuery, Result<List<GetInternalSettingsResponse>>>
{
	private readonly IUnitOfWork _unitOfWork;
	private readonly ILogger<GetInternalSettingsBySystemIdQuery> _logger;

	public GetInternalSettingsBySystemIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetInternalSettingsBySystemIdQuery> logger)
	{
		_unitOfWork = unitOfWork;
		_logger = logger;
	}

	public async Task<Result<List<GetInternalSettingsResponse>>> Handle(GetInternalSettingsBySystemIdQuery request, CancellationToken cancellationToken)
	{
		try
		{
			// The response type is passed as the type argument, so the list holds responses rather
			// than entities.
			var internalSettings = await _unitOfWork.Repository<InternalAccountSystemSetting>().ListWithSpecAsync<GetInternalSettingsResponse>(new InternalSettingsBySystemIdSpec(request.SystemId));
			// Only null counts as failure; an empty list passes through as a success with no
			// items.
			if (internalSettings is null) return await Result<List<GetInternalSettingsResponse>>.FailAsync("An error occurred getting the internal settings for the system id.");
			return await Result<List<GetInternalSettingsResponse>>.SuccessAsync(internalSettings);
		}
		catch (Exception ex)
		{
			// The exception is logged under the handler's name and swallowed, so the caller gets a
			// failed result instead.
			_logger.LogError(ex, "Failed GetInternalSettingsBySystemIdQueryHandler");
			return await Result<List<GetInternalSettingsResponse>>.FailAsync("An error occured fetching internal settings for system.");
		}
		
	}
}
