/*
 * Returns the stored file name and the bytes of one image type for a system. The handler loads the
 * system and uses the image type to pick a setting internal name and a prefix. It reads the
 * setting's value, strips the prefix, and fetches the blob named "{internal name}__{file name}"
 * from the container derived from the system's internal name. This mirrors the naming the save
 * command uses.
 */
using Microsoft.Extensions.Logging;

using SystemManagement.Application.Features.SystemSettings;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Responses.Images;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Application.Specifications.SystemSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Images.Queries;

/// <summary>
/// Id is the system id, and ImageType selects which setting and blob are read.
/// </summary>
public record GetImageBySystemIdQuery(int Id, SystemSettingsEnums.DataTypes ImageType) : IRequest<Result<GetImageResponse>>;

internal class GetImageBySystemIdQueryHandler
    (ILogger<GetImageBySystemIdQuery> logger, IUnitOfWork unitOfWork, IBlobImageHelper blobHelper) : IRequestHandler<GetImageBySystemIdQuery, Result<GetImageResponse>>
{
    private readonly ILogger<GetImageBySystemIdQuery> _logger = logger;
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly IBlobImageHelper _blobHelper = blobHelper;

    public async Task<Result<GetImageResponse>> Handle(GetImageBySystemIdQuery request, CancellationToken cancellationToken)
    {
        var result = new GetImageResponse();
        try
        {
            var system = await _unitOfWork.Repository<SystemManagement.Domain.Entities.System>()
                .WithSpecAsync(new SystemByIdSpec(request.Id));
            if (system == null)
            {
                return await Result<GetImageResponse>.FailAsync("Invalid system id.");
            }

            string internalSystemName = string.Empty;
            string imagePrefix = string.Empty;
            // Each type maps to both a setting internal name and a prefix. Unlisted types fall
            // back to the background image setting and the generic image prefix.
            switch (request.ImageType)
            {
                case SystemSettingsEnums.DataTypes.AppleTouchIcon:
                    internalSystemName = SystemSettingConstants.APPLE_TOUCH_ICON_IMAGE_INTERNAL_NAME;
                    imagePrefix = SystemSettingConstants.APPLE_TOUCH_ICON;
                    break;
                case SystemSettingsEnums.DataTypes.BrowserFavIcon:
                    internalSystemName = SystemSettingConstants.BROWSER_FAVICON_IMAGE_INTERNAL_NAME;
                    imagePrefix = SystemSettingConstants.BROWSER_FAVICON;
                    break;
                case SystemSettingsEnums.DataTypes.DesktopShortcutIcon:
                    internalSystemName = SystemSettingConstants.DESKTOP_ICON_IMAGE_INTERNAL_NAME;
                    imagePrefix = SystemSettingConstants.DESKTOP_ICON;
                    break;
                case SystemSettingsEnums.DataTypes.TaskbarShortcutIcon:
                    internalSystemName = SystemSettingConstants.TASKBAR_ICON_IMAGE_INTERNAL_NAME;
                    imagePrefix = SystemSettingConstants.TASKBAR_ICON;
                    break;
                case SystemSettingsEnums.DataTypes.BackgroundImage:
                default:
                    internalSystemName = SystemSettingConstants.BACKGROUND_IMAGE_INTERNAL_NAME;
                    imagePrefix = SystemSettingConstants.IMAGE;
                    break;
            }

            var setting = await _unitOfWork.Repository<SystemSetting>()
                .WithSpecAsync(new SystemSettingBySystemIdAndInternalNameSpec(request.Id, internalSystemName));
            if (setting == null)
            {
                return await Result<GetImageResponse>.FailAsync("Unable to find the system setting for the selected system.");
            }
            // string.Replace removes every occurrence of the prefix, not only a leading one. This
            // changes the loaded setting object in memory, and Handle calls no Commit.
            setting.VarcharValue = setting.VarcharValue.Replace(imagePrefix, string.Empty);

            // The save command derives the container name the same way, so "My System" becomes
            // "my-system" in both.
            string containerName = system.InternalName.ToLower().Replace(" ", "-");
            string imageName = string.Format("{0}__{1}", internalSystemName, setting.VarcharValue.Trim());
            // The response carries the trimmed, prefix-free file name, without the internal-name
            // part that the blob name adds.
            result.ImageName = setting.VarcharValue.Trim();
            // Whatever GetImage returns is passed through as ImageData, and no check is made on it
            // before success is reported.
            var assetData = await _blobHelper.GetImage(containerName, imageName);
            result.ImageData = assetData;
            return await Result<GetImageResponse>.SuccessAsync(result);
        }
        catch (Exception ex)
        {
            // Exceptions are logged with the handler name and returned as a generic failure
            // instead of being rethrown.
            _logger.LogError(ex, $"Failed {nameof(GetImageBySystemIdQueryHandler)}");
            return await Result<GetImageResponse>.FailAsync("An error occured getting the image.");
        }
    }
}
