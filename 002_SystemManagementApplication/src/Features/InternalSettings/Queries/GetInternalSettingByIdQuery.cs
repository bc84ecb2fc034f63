/*
 * Fetches one internal account system setting by Id and returns it projected into the response
 * type. The repository applies the Id specification and maps the row straight to the response
 * object. A missing row and an exception both yield a failed result, each with its own message,
 * and only the exception is logged.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.InternalSettings;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Features.InternalSettings.Queries;

public record GetInternalSettingByIdQuery(int Id) : IRequest<Result<GetInternalSettingsResponse>>
{ }

internal class GetInternalSettingByIdQueryHandler : IRequestHandler<GetInternalSettingByIdQuery, Result<GetInternalSettingsResponse>>
{
	private readonly IUnitOfWork _unitOfWork;
	private readonly ILogger<GetInternalSettingByIdQuery> _logger;

	public GetInternalSettingByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetInternalSettingByIdQuery> logger)
	{
		_unitOfWork = unitOfWork;
		_logger = logger;
	}

	public async Task<Result<GetInternalSettingsResponse>> Handle(GetInternalSettingByIdQuery request, CancellationToken cancellationToken)
	{
		try
		{
			// The generic overload projects to GetInternalSettingsResponse through the
			// specification, so this handler only handles the response type, never the entity.
			var internalSetting = await _unitOfWork.Repository<InternalAccountSystemSetting>().WithSpecAsync<GetInternalSettingsResponse>(new InternalSettingByIdSpec(request.Id));
			if (internalSetting is null) return await Result<GetInternalSettingsResponse>.FailAsync("An error occurred getting the internal system setting");
			return await Result<GetInternalSettingsResponse>.SuccessAsync(internalSetting);
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Failed GetInternalSettingByIdQueryHandler");
			return await Result<GetInternalSettingsResponse>.FailAsync("An error occured fetching internal system setting.");
		}

	}
}
