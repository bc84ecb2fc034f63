/*
 * Adds or updates an internal account system setting through MediatR. The command carries every
 * field of the setting, and an Id of 0 asks for a new one. The handler first checks that the
 * referenced system exists. It then either loads the existing setting or starts a new entity,
 * copies all command values onto it, stamps the modified time and commits through the unit of
 * work. Lookups that find nothing and any thrown exception come back as failed results rather than
 * exceptions.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.InternalSettings;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Infrastructure.Repositories;

namespace SystemManagement.Application.Features.InternalSettings.Commands;

/// <summary>
/// An Id of 0 means create; any other value names an existing setting that is overwritten in full.
/// </summary>
public class AddUpdateInternalSettingsCommand : IRequest<IResult>
{
	public AddUpdateInternalSettingsCommand(int id, string internalName, string externalName, int systemId, int? typeId, bool isEnabled, bool isUserEditable, int? trackingId)
	{
		Id = id;
		InternalName = internalName;
		ExternalName = externalName;
		SystemId = systemId;
		TypeId = typeId;
		IsEnabled = isEnabled;
		IsUserEditable = isUserEditable;
		TrackingId = trackingId;
	}

	public int Id { get; set; }

	public string InternalName { get; set; }

	public string ExternalName { get; set; }

	public int SystemId { get; set; }

	public int? TypeId { get; set; }

	public bool IsEnabled { get; set; }

	public bool IsUserEditable { get; set; }

	public int? TrackingId { get; set; }
}

internal class AddUpdateInternalSettingsCommandHandler : IRequestHandler<AddUpdateInternalSettingsCommand, IResult>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<AddUpdateInternalSettingsCommand> _logger;

    public AddUpdateInternalSettingsCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdateInternalSettingsCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

	public async Task<IResult> Handle(AddUpdateInternalSettingsCommand command, CancellationToken cancellationToken)
	{
		try
		{
			// The system is checked for both add and update, so a bad SystemId fails before any
			// setting is touched.
			var system = await _unitOfWork.Repository<Domain.Entities.System>().WithSpecAsync(new SystemByIdSpec(command.SystemId));
			if (system is null) return await Result.FailAsync("Unable to find the system.");

			// The same object serves both paths: it is replaced by the loaded entity when
			// updating, so the copying below is shared.
			var internalSetting = new InternalAccountSystemSetting();
			if (command.Id != 0)
			{
				var existingSetting = await _unitOfWork.Repository<InternalAccountSystemSetting>().WithSpecAsync(new InternalSettingByIdSpec(command.Id));
				// A nonzero Id that matches nothing fails here rather than falling through to
				// create a new setting.
				if (existingSetting is null) return await Result.FailAsync("Unable to find the internal setting.");

				internalSetting = existingSetting;
			}

			// Every field is assigned, so a null TypeId or TrackingId in the command clears any
			// value already stored on an update.
			internalSetting.InternalName = command.InternalName;
			internalSetting.ExternalName = command.ExternalName;
			internalSetting.FkInternalAccountSystemSettingSystemId = command.SystemId;
			internalSetting.FkInternalAccountSystemSettingSystemValueTypeId = command.TypeId;
			internalSetting.IsSettingEnabled = command.IsEnabled;
			internalSetting.IsSettingUserEditable = command.IsUserEditable;
			internalSetting.TrackingId = command.TrackingId;
			internalSetting.ModifiedDate = DateTime.UtcNow;

			// An existing setting is not added again; the commit alone is relied on to save the
			// values copied onto it.
			if (command.Id == 0)
			{
				await _unitOfWork.Repository<InternalAccountSystemSetting>().AddAsync(internalSetting);
			}

			await _unitOfWork.Commit(cancellationToken);

			return await Result.SuccessAsync();

		}
		catch (Exception ex)
		{
			// Any exception is logged and turned into a failed result, so callers never see it
			// thrown.
			_logger.LogError(ex, "Failed to add/update value category");
			return Result.Fail("An error has occured updating value category");
		}
	}
}
