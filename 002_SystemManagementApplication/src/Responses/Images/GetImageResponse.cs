/*
 * Carries an image's name, empty by default, and its optional raw bytes.
 */
namespace SystemManagement.Application.Responses.Images;

public class GetImageResponse
{
    public string ImageName { get; set; } = string.Empty;
    public byte[]? ImageData { get; set; }
}
