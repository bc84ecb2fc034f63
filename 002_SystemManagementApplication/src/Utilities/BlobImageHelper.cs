/*
 * Reads, writes and deletes images as byte-array blobs in Azure Blob Storage, with the container
 * named on each call. One BlobServiceClient, built from the connection string, is shared by every
 * call. Each public method resolves its container through GetBlobContainerClient, which creates
 * the container when it is missing. An absent container is therefore never the cause of a failed
 * read, save or delete.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using SystemManagement.Application.Interfaces;


namespace SystemManagement.Application.Utilities
{
    public class BlobImageHelper : IBlobImageHelper
    {
        private readonly BlobServiceClient _blobServiceClient;

        public BlobImageHelper(string connectionString)
        {
            _blobServiceClient = new BlobServiceClient(connectionString);
        }



        public async Task<byte[]> GetImage(string containerName, string blobName)
        {
            // The whole blob is buffered in a MemoryStream and copied out as an array, so large
            // blobs are held in memory twice for a moment.
            BlobClient blobClient = (await GetBlobContainerClient(containerName)).GetBlobClient(blobName);

            using var ms = new MemoryStream();
            await blobClient.DownloadToAsync(ms);
            return ms.ToArray();
        }

        public async Task<bool> SaveImage(string containerName, string blobName, byte[] image, bool replaceIfExists)
        {
            BlobContainerClient container = await GetBlobContainerClient(containerName);

            // Creates the container if it does not exist.
            await container.CreateIfNotExistsAsync();
            BlobClient blobClient = container.GetBlobClient(blobName);

            // If the image already exists, delete it before uploading a new one, unless replacing is not allowed.
            if (await blobClient.ExistsAsync())
            {
                if (replaceIfExists)
                {
                    await blobClient.DeleteIfExistsAsync();
                }
                else
                {
                    // Returning false leaves the existing blob untouched and tells the caller that
                    // nothing was uploaded.
                    return false;
                }
            }

            using (var stream = new MemoryStream(image))
            {
                // Passing true lets the upload overwrite a blob of the same name, including one
                // created between the existence check above and this call.
                await blobClient.UploadAsync(stream, true);
            }
            return true;
        }

        public async Task<bool> DeleteImage(string containerName, string blobName)
        {
            BlobContainerClient container = await GetBlobContainerClient(containerName);
            await container.CreateIfNotExistsAsync();
            await container.DeleteBlobIfExistsAsync(blobName, DeleteSnapshotsOption.None);
            // Always reports true, whether or not a blob by that name existed.
            return true;

        }

        private async Task<BlobContainerClient> GetBlobContainerClient(string containerName)
        {
            BlobContainerClient container = _blobServiceClient.GetBlobContainerClient(containerName);

            await container.CreateIfNotExistsAsync();
            return container;
        }
    }
}
