/*
 * Adds or updates one public account's value for an external system setting. The handler confirms
 * that the referenced system setting and the public account both exist. It then starts a new
 * SystemPublicAccountSetting when Id is 0 or loads the existing one by id, writes both foreign
 * keys and the int, text and bit values from the command, queues the entity for insert only when
 * it is new, and commits once. Each lookup miss returns its own failed result before anything is
 * written, and exceptions are logged and returned as a failed result.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.ExternalSettings;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Application.Specifications.ExternalUserSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.ExternalUserSettings.Commands
{
    public class AddUpdateExternalUserSettingsCommand : IRequest<IResult>
    {
        public int Id { get; set; }
        public int SystemSettingId { get; set; }
        public int PublicAccountId { get; set; }
        public int? IntValue { get; set; }
        public string? VarcharValue { get; set; }        
        /// <summary>
        /// BitValue is not nullable, so every save writes true or false, while the int and text
        /// values may be stored as null.
        /// </summary>
        public bool BitValue { get; set; }
        public AddUpdateExternalUserSettingsCommand(int id, 
            int systemSettingId,            
            int publicAccountId,
            int? intValue,
            string? varcharValue,            
            bool bitValue)
        {
            Id = id;
            SystemSettingId = systemSettingId;            
            PublicAccountId = publicAccountId;

            IntValue = intValue;
            VarcharValue = varcharValue;            
            BitValue = bitValue;
        }
    }

    internal class AddUpdateExternalUserSettingsCommandHandler : IRequestHandler<AddUpdateExternalUserSettingsCommand, IResult>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<AddUpdateExternalUserSettingsCommand> _logger;
        public AddUpdateExternalUserSettingsCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdateExternalUserSettingsCommand> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }
        public async Task<IResult> Handle(AddUpdateExternalUserSettingsCommand command, CancellationToken cancellationToken)
        {
            try
            {
                // The setting is looked up with the same by-id specification the external setting
                // queries use.
                var publicAccountSystemSetting = await _unitOfWork.Repository<PublicAccountSystemSetting>().
                    WithSpecAsync(new ExternalSettingByIdSpec(command.SystemSettingId));

                if(publicAccountSystemSetting is null)
                {
                    return await Result.FailAsync("Unable to find the public account system setting.");
                }

                var publicAccount = await _unitOfWork.Repository<Domain.Entities.PublicAccount>().
                    WithSpecAsync(new ExternalUserByIdSpec(command.PublicAccountId));

                if(publicAccount is null)
                {
                    return await Result.FailAsync("Unable to find the public account.");
                }

                var settingToUpdate = new SystemPublicAccountSetting();

                // A nonzero Id switches to the update path and must match an existing row.
                if (command.Id != 0)
                {
                    settingToUpdate = await _unitOfWork.Repository<SystemPublicAccountSetting>().
                        WithSpecAsync(new ExternalUserSettingByIdSpec(command.Id));
                    if (settingToUpdate is null)
                    {
                        return await Result.FailAsync("Unable to find the system public account setting.");
                    }
                }

                // Both foreign keys are rewritten on update, so an update can move a row to
                // another setting or account; both were checked above.
                settingToUpdate.FkSystemPublicAccountSettingPublicAccountSystemSettingId = command.SystemSettingId;                
                settingToUpdate.FkSystemPublicAccountSettingPublicAccountId = command.PublicAccountId;

                // All three values are written each time, so passing null clears the stored int or
                // text value.
                settingToUpdate.IntValue = command.IntValue;
                settingToUpdate.VarcharValue = command.VarcharValue;                
                settingToUpdate.BitValue = command.BitValue;

                // Only a new entity is added; a loaded one is saved by the commit below.
                if (command.Id == 0)
                {
                    await _unitOfWork.Repository<SystemPublicAccountSetting>().AddAsync(settingToUpdate);
                }

                await _unitOfWork.Commit(cancellationToken);
                return await Result.SuccessAsync();
            }
            catch (Exception e)
            {
                // The exception details go to the log; the caller gets only the generic failure
                // message.
                _logger.LogError(e, "Failed to add/update value category");
                return Result.Fail("An error has occured updating value category");
            }        
        }
    }
}
