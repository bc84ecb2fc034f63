/*
 * Reads an image from blob storage using a three-part path "container/prefix/file" and returns the
 * file name and the bytes in a GetImageResponse. No database lookup is involved: the path alone
 * gives both the container and the blob name. Errors from the split or from the blob read are
 * logged and returned as a generic failure.
 */
using Microsoft.Extensions.Logging;

using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Responses.Images;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Images.Queries;

internal class GetImageByPathQueryHandler
    (ILogger<GetImageByPathQueryHandler> logger, IBlobImageHelper blobHelper) : IRequestHandler<GetImageByPathQuery, Result<GetImageResponse>>
{
    private readonly ILogger<GetImageByPathQueryHandler> _logger = logger;
    private readonly IBlobImageHelper _blobHelper = blobHelper;

    public async Task<Result<GetImageResponse>> Handle(GetImageByPathQuery request, CancellationToken cancellationToken)
    {
        var result = new GetImageResponse();
        try
        {
            var pathParts = request.ImagePath.Split('/');
            if (pathParts.Length != 3)
            {
                return await Result<GetImageResponse>.FailAsync("Invalid image path.");
            }

            string containerName = pathParts[0].Trim();
            // For example, "my-system/favorite_icon/icon.png" reads blob "favorite_icon__icon.png"
            // from container "my-system". That matches the names the save command writes. The
            // container part is trimmed but not lower-cased.
            string imageName = string.Format("{0}__{1}", pathParts[1].Trim(), pathParts[2].Trim());
            // Only the bare file name is returned, without the setting prefix.
            result.ImageName = pathParts[2].Trim();
            var assetData = await _blobHelper.GetImage(containerName, imageName);
            result.ImageData = assetData;
            return await Result<GetImageResponse>.SuccessAsync(result);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Failed {nameof(GetImageByPathQueryHandler)}");
            return await Result<GetImageResponse>.FailAsync("An error occured getting the image.");
        }
    }
}
