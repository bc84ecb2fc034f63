/*
 * Reads, saves and deletes image bytes addressed by a container name and a blob name.
 */
namespace SystemManagement.Application.Interfaces
{
    public interface IBlobImageHelper
    {
        Task<byte[]> GetImage(string containerName, string blobName);
        Task<bool> SaveImage(string containerName, string blobName, byte[] image, bool replaceIfExists);
        Task<bool> DeleteImage(string containerName, string blobName);
    }
}
