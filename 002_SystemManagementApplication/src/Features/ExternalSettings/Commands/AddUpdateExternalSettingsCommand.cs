/*
 * Adds or updates one external system setting through MediatR. The handler first confirms the
 * target system exists, then starts a new PublicAccountSystemSetting when Id is 0 or loads the
 * existing one by id. It copies every command field onto the entity, stamps the UTC modified time,
 * queues the entity for insert only when it is new, and commits through the unit of work. Lookup
 * misses return failed results with a message, and any exception is logged and turned into a
 * failed result rather than rethrown.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.ExternalSettings;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.ExternalSettings.Commands
{
    public class AddUpdateExternalSettingsCommand : IRequest<IResult>
    {
        public AddUpdateExternalSettingsCommand(int id,
            string internalName,
            string externalName,
            int systemId,
            int? typeId,
            bool isEnabled,
            bool isUserEditable,
            int? trackingId)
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

        /// <summary>
        /// 0 selects the add path; any other value must name an existing setting.
        /// </summary>
        public int Id { get; set; }
        public string InternalName { get; set; }
        public string ExternalName { get; set; }
        public int SystemId { get; set; }
        public int? TypeId { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsUserEditable { get; set; }
        public int? TrackingId { get; set; }
    }

    internal class AddUpdateExternalSettingsCommandHandler : IRequestHandler<AddUpdateExternalSettingsCommand, IResult>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<AddUpdateExternalSettingsCommand> _logger;
        public AddUpdateExternalSettingsCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdateExternalSettingsCommand> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }
        public async Task<IResult> Handle(AddUpdateExternalSettingsCommand command, CancellationToken cancellationToken)
        {
            try
            {
                // The system is checked before the setting is loaded, so an unknown SystemId fails
                // an update as well as an add.
                var system = await _unitOfWork.Repository<Domain.Entities.System>().WithSpecAsync(new SystemByIdSpec(command.SystemId));
                if(system is null)
                {
                    return await Result.FailAsync("Unable to find the system.");
                }

                // This new entity is used only on the add path; a nonzero Id replaces it with the
                // loaded row.
                var settingToUpdate = new PublicAccountSystemSetting();

                if (command.Id != 0)
                {
                    settingToUpdate = await _unitOfWork.Repository<PublicAccountSystemSetting>().
                        WithSpecAsync(new ExternalSettingByIdSpec(command.Id));
                    if (settingToUpdate is null)
                    {
                        return await Result.FailAsync("Unable to find the external setting.");
                    }
                }

                // Every field is overwritten, so an update that passes null TypeId or TrackingId
                // clears those columns.
                settingToUpdate.InternalName = command.InternalName;
                settingToUpdate.ExternalName = command.ExternalName;

                settingToUpdate.FkPublicAccountSystemSettingSystemId = command.SystemId;
                settingToUpdate.FkPublicAccountSystemSettingSystemValueTypeId = command.TypeId;

                settingToUpdate.IsSettingEnabled = command.IsEnabled;
                settingToUpdate.IsSettingUserEditable = command.IsUserEditable;
                settingToUpdate.TrackingId = command.TrackingId;

                // The timestamp is set on both add and update.
                settingToUpdate.ModifiedDate = DateTime.UtcNow;

                // Only a new entity is added to the repository; a loaded one is not added again.
                if(command.Id == 0)
                {
                    await _unitOfWork.Repository<PublicAccountSystemSetting>().AddAsync(settingToUpdate);
                }

                // This single commit is the only save, so a failure returned earlier writes
                // nothing.
                await _unitOfWork.Commit(cancellationToken);
                return await Result.SuccessAsync();
            }
            catch (Exception e)
            {
                // The exception details go to the log; the caller only sees the generic failure
                // message.
                _logger.LogError(e, "Failed to add/update value category");
                return Result.Fail("An error has occured updating value category");
            }        
        }
    }
}
