/*
 * Creates or updates one system setting from a command. The handler first loads the owning system,
 * then either starts a new setting (Id 0) or loads the existing one. It clears every value column
 * and fills only the one that matches the requested data type. For image types it also removes the
 * previous blob and uploads the new one to a container named after the system. New settings are
 * added, one commit saves the work, and any exception is logged and turned into a generic failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Application.Specifications.SystemSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.SystemSettings.Commands
{
    /// <summary>
    /// One command covers both operations: Id 0 means create, and any other Id names an existing
    /// setting to overwrite.
    /// </summary>
    public class AddUpdateSettingsCommand: IRequest<IResult>
    {
        public AddUpdateSettingsCommand (
            int id,
            string internalName,
            string externalName,
            int systemId,
            SystemSettingsEnums.DataTypes type,
            string value,
            bool isEnabled,
            int? trackingId,
            string imageName,
            byte[] image
        )
        {
            Id = id;
            InternalName = internalName;
            ExternalName = externalName;
            SystemId = systemId;
            Type = type;
            Value = value;
            IsEnabled = isEnabled;
            TrackingId = trackingId;
            ImageName = imageName;
            Image = image;
        }


        public int Id { get; set; }

        public string InternalName { get; set; }

        public string ExternalName { get; set; }

        public int SystemId { get; set; }

        public SystemSettingsEnums.DataTypes Type { get; set; }

        public string Value { get; set; }

        public bool IsEnabled { get; set; }

        public int? TrackingId { get; set; }

        public string ImageName { get; set; }

        /// <summary>
        /// Read only by the image data types, which upload these bytes through
        /// SaveImageToContainer.
        /// </summary>
        public byte[] Image { get; set; }
	}


    internal class AddUpdateSettingsCommandHandler : IRequestHandler<AddUpdateSettingsCommand, IResult>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IBlobImageHelper _blobHelper;
        private readonly ILogger<AddUpdateSettingsCommand> _logger;

        public AddUpdateSettingsCommandHandler(IUnitOfWork unitOfWork, IBlobImageHelper blobHelper, ILogger<AddUpdateSettingsCommand> logger)
        {
            _unitOfWork = unitOfWork;
            _blobHelper = blobHelper;
            _logger = logger;
        }


        public async Task<IResult> Handle(AddUpdateSettingsCommand command, CancellationToken cancellationToken)
        {
            try
            {
                // The system is loaded first because its InternalName names the blob container,
                // and an unknown SystemId fails before any setting is touched.
                var system = await _unitOfWork
                    .Repository<Domain.Entities.System>()
                    .WithSpecAsync(new SystemByIdSpec(command.SystemId));

                if (system == null)
                {
                    return await Result.FailAsync("Unable to find the system.");
                }

                // A new setting starts with VarcharValue set to "", so oldName below is empty
                // rather than null when the image cases call Replace on it.
                SystemSetting setting = new SystemSetting() { VarcharValue = "" };
                if (command.Id != 0)
                {
                    setting = await _unitOfWork
                        .Repository<SystemSetting>()
                        .WithSpecAsync(new SystemSettingByIdSpec(command.Id));

                    if (setting == null)
                    {
                        return await Result.FailAsync("Unable to find the system setting.");
                    }
                }

                setting.InternalName = command.InternalName;
                setting.ExternalName = command.ExternalName;
                setting.FkSystemSettingSystemId = command.SystemId;
                setting.IsSettingEnabled = command.IsEnabled;
                setting.TrackingId = command.TrackingId;                
                // All three value columns are reset before the switch so only the column for the
                // chosen type keeps a value; a setting changed from Integer to Varchar ends with
                // IntValue null.
                setting.IntValue = null;
                // The previous VarcharValue is captured before being cleared because the image
                // cases rebuild the old blob name from it.
                string oldName = setting.VarcharValue;
                setting.VarcharValue = string.Empty;
                setting.BitValue = false;

                string rawName = string.Empty;
                string oldBlobName = string.Empty;

                switch (command.Type)
                {
                    case SystemSettingsEnums.DataTypes.Boolean:
                        // An unparseable value is stored as false rather than rejected; "yes"
                        // becomes false, while "True" parses as true.
                        if (!Boolean.TryParse(command.Value, out var resultBool))
                        {
                            resultBool = false;
                        }
                        setting.BitValue = resultBool;
                        break;

                    case SystemSettingsEnums.DataTypes.Integer:
                        // An unparseable value is stored as 0; "abc" becomes 0.
                        if (!int.TryParse(command.Value, out var value))
                        {
                            value = 0;
                        }
                        setting.IntValue = value;
                        break;

                    case SystemSettingsEnums.DataTypes.AppleTouchIcon:
                        // The stored value is prefix plus file name, and the blob name uses a
                        // separate image prefix. If VarcharValue held APPLE_TOUCH_ICON +
                        // "icon.png", rawName is "icon.png" and the blob deleted is
                        // APPLE_TOUCH_ICON_IMAGE + "icon.png".
                        rawName = oldName.Replace(SystemSettingConstants.APPLE_TOUCH_ICON, string.Empty);
                        setting.VarcharValue = string.Format("{0}{1}", SystemSettingConstants.APPLE_TOUCH_ICON, command.ImageName.Trim());
                        oldBlobName = string.Format("{0}{1}", SystemSettingConstants.APPLE_TOUCH_ICON_IMAGE, rawName);
                        await SaveImageToContainer(system.InternalName, oldBlobName, SystemSettingConstants.APPLE_TOUCH_ICON_IMAGE, command);
                        break;

                    case SystemSettingsEnums.DataTypes.BackgroundImage:
                        // The stored value uses the IMAGE prefix, but the blob uses
                        // BACKGROUND_IMAGE, so both prefixes must stay as they are for the old
                        // blob to be found.
                        rawName = oldName.Replace(SystemSettingConstants.IMAGE, string.Empty);
                        setting.VarcharValue = string.Format("{0}{1}", SystemSettingConstants.IMAGE, command.ImageName.Trim());
                        oldBlobName = string.Format("{0}{1}", SystemSettingConstants.BACKGROUND_IMAGE, rawName);
                        await SaveImageToContainer(system.InternalName, oldBlobName, SystemSettingConstants.BACKGROUND_IMAGE, command);
                        break;

                    case SystemSettingsEnums.DataTypes.BrowserFavIcon:
                        rawName = oldName.Replace(SystemSettingConstants.BROWSER_FAVICON, string.Empty);
                        setting.VarcharValue = string.Format("{0}{1}", SystemSettingConstants.BROWSER_FAVICON, command.ImageName.Trim());
                        oldBlobName = string.Format("{0}{1}", SystemSettingConstants.BROWSER_FAVICON_IMAGE, rawName);
                        await SaveImageToContainer(system.InternalName, oldBlobName, SystemSettingConstants.BROWSER_FAVICON_IMAGE, command);
                        break;

                    case SystemSettingsEnums.DataTypes.DesktopShortcutIcon:
                        rawName = oldName.Replace(SystemSettingConstants.DESKTOP_ICON, string.Empty);
                        setting.VarcharValue = string.Format("{0}{1}", SystemSettingConstants.DESKTOP_ICON, command.ImageName.Trim());
                        oldBlobName = string.Format("{0}{1}", SystemSettingConstants.DESKTOP_ICON_IMAGE, rawName);
                        await SaveImageToContainer(system.InternalName, oldBlobName, SystemSettingConstants.DESKTOP_ICON_IMAGE, command);
                        break;

                    case SystemSettingsEnums.DataTypes.TaskbarShortcutIcon:
                        rawName = oldName.Replace(SystemSettingConstants.TASKBAR_ICON, string.Empty);
                        setting.VarcharValue = string.Format("{0}{1}", SystemSettingConstants.TASKBAR_ICON, command.ImageName.Trim());
                        oldBlobName = string.Format("{0}{1}", SystemSettingConstants.TASKBAR_ICON_IMAGE, rawName);
                        await SaveImageToContainer(system.InternalName, oldBlobName, SystemSettingConstants.TASKBAR_ICON_IMAGE, command);
                        break;

                    case SystemSettingsEnums.DataTypes.Varchar:
                        setting.VarcharValue = command.Value;
                        break;

                    // A data type with no case throws here; the catch below turns this into the
                    // generic failure, and nothing is committed.
                    default:
                        throw new NotImplementedException($"Code for DataType '{command.Type.ToString()}' has not been implemented.");
                }

                // Only a new setting is added to the repository; for a loaded one, the commit is
                // relied on to save the field changes.
                if (command.Id == 0)
                {
                    await _unitOfWork.Repository<SystemSetting>().AddAsync(setting);
                }

                // Blob deletes and uploads have already run by this point, so a failing commit
                // leaves the blob store changed while the setting row keeps its old name.
                await _unitOfWork.Commit(cancellationToken);

                return await Result.SuccessAsync();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to add/update setting");
                return Result.Fail("An error has occured updating setting");
            }
        }



        /// <summary>
        /// Builds the container name by lowercasing the system name and replacing spaces with
        /// hyphens, so "Main Site" becomes "main-site". It deletes the old blob before uploading
        /// the new one and returns the upload's bool.
        /// </summary>
        private async Task<bool> SaveImageToContainer(string systemName, string oldBlobName, string imagePrefix, AddUpdateSettingsCommand command)
        {
            string containerFilteredName = systemName.ToLower().Replace(" ", "-");
            await _blobHelper.DeleteImage(containerFilteredName, oldBlobName);
            // ImageName is trimmed here as in the stored VarcharValue, so the next update finds
            // this blob.
            string blobName = $"{imagePrefix}{command.ImageName.Trim()}";
            return await _blobHelper.SaveImage(containerFilteredName, blobName, command.Image, true);
        }
    }

}
