/*
 * Saves an uploaded image for a system and records its file name in the matching system setting.
 * The handler checks the path, loads the system and the setting chosen by the image type, and
 * deletes the old blob when the name changes. It then commits the new name and uploads the bytes
 * to a container derived from the system's internal name. Blob names are "{setting internal
 * name}__{file name}", the scheme the image query reads back.
 */
using Microsoft.Extensions.Logging;

using SystemManagement.Application.Features.SystemSettings;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Application.Specifications.SystemSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Images.Commands;

/// <summary>
/// ImagePath is a slash-separated path whose third segment is the file name, and ReplaceIfExists is
/// passed straight to the blob helper's save.
/// </summary>
public class SaveSystemImageCommand : IRequest<Result<bool>>
{
    public int SystemId { get; set; }
    public SystemSettingsEnums.DataTypes ImageType { get; set; }
    public string ImagePath { get; set; }
    public byte[] ImageData { get; set; }
    public bool ReplaceIfExists { get; set; }
}

internal class SaveSystemImageCommandHandler
    (IUnitOfWork unitOfWork, IBlobImageHelper blobHelper, ILogger<SaveSystemImageCommand> logger) : IRequestHandler<SaveSystemImageCommand, Result<bool>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly IBlobImageHelper _blobHelper = blobHelper;
    private readonly ILogger<SaveSystemImageCommand> _logger = logger;

    public async Task<Result<bool>> Handle(SaveSystemImageCommand command, CancellationToken cancellationToken)
    {
        try
        {
            var pathParts = command.ImagePath.Split('/');
            // The path must split into exactly three segments. For example, "a/b/logo.png" gives
            // "logo.png", while "logo.png" or "a/b/c/d" fails.
            if (pathParts.Length != 3)
            {
                return await Result<bool>.FailAsync("Invalid image path.");
            }

            var sys = await _unitOfWork.Repository<SystemManagement.Domain.Entities.System>()
                .WithSpecAsync(new SystemByIdSpec(command.SystemId));
            if (sys == null)
            {
                return await Result<bool>.FailAsync("Unable to find the selected system.");
            }

            // The system's internal name is lowercased and its spaces become hyphens, so "My
            // System" becomes "my-system". The query handler derives the name the same way, so the
            // two must stay in step.
            string containerName = sys.InternalName.ToLower().Replace(" ", "-");

            string internalSystemName = string.Empty;
            switch (command.ImageType)
            {
                case SystemSettingsEnums.DataTypes.AppleTouchIcon:
                    internalSystemName = SystemSettingConstants.APPLE_TOUCH_ICON_IMAGE_INTERNAL_NAME;
                    break;
                case SystemSettingsEnums.DataTypes.BrowserFavIcon:
                    internalSystemName = SystemSettingConstants.BROWSER_FAVICON_IMAGE_INTERNAL_NAME;
                    break;
                case SystemSettingsEnums.DataTypes.DesktopShortcutIcon:
                    internalSystemName = SystemSettingConstants.DESKTOP_ICON_IMAGE_INTERNAL_NAME;
                    break;
                case SystemSettingsEnums.DataTypes.TaskbarShortcutIcon:
                    internalSystemName = SystemSettingConstants.TASKBAR_ICON_IMAGE_INTERNAL_NAME;
                    break;
                case SystemSettingsEnums.DataTypes.BackgroundImage:
                // Any type not listed, as well as BackgroundImage, uses the background image
                // setting.
                default:
                    internalSystemName = SystemSettingConstants.BACKGROUND_IMAGE_INTERNAL_NAME;
                    break;
            }

            var setting = await _unitOfWork.Repository<SystemSetting>()
                .WithSpecAsync(new SystemSettingBySystemIdAndInternalNameSpec(command.SystemId, internalSystemName));
            if (setting == null)
            {
                return await Result<bool>.FailAsync("Unable to find the selected system setting.");
            }

            // The old blob is deleted only when the stored name differs. Re-saving under the same
            // name leaves the blob for SaveImage to handle according to ReplaceIfExists.
            if (setting.VarcharValue != pathParts[2])
            {
                string deleteImageName = string.Format("{0}__{1}", internalSystemName, setting.VarcharValue.Trim());
                await _blobHelper.DeleteImage(containerName, deleteImageName);
            }
            setting.VarcharValue = pathParts[2].Trim();
            // The new name is committed before the bytes are uploaded.
            await _unitOfWork.Commit(cancellationToken);

            string imageName = string.Format("{0}__{1}", internalSystemName, pathParts[2].Trim());
            var saveImageResult = await _blobHelper.SaveImage(containerName, imageName, command.ImageData, command.ReplaceIfExists);
            // The helper's boolean is returned inside a success result, so a false from SaveImage
            // still comes back as success carrying false.
            return await Result<bool>.SuccessAsync(saveImageResult);
        }
        catch (Exception ex)
        {
            // Any exception is logged with the handler name and returned as a generic failure
            // rather than rethrown.
            _logger.LogError(ex, $"Failed {nameof(SaveSystemImageCommandHandler)}");
            return await Result<bool>.FailAsync("An error occured saving the system image.");
        }
    }
}
