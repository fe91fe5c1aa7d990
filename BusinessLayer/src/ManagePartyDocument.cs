using EntityLayer.TableEntity;
using DataLayer.DataProvider;

namespace BusinessLayer
{
    /// <summary>
    /// Business helpers for "Party Documents" (images).
    /// </summary>
    public static class ManagePartyDocument
    {
        /// <summary>
        /// Adds a new image document for the given party from the source path.
        /// </summary>
        public static async Task<ImageModel?> AddImageAsync(string sourcePath, string partyId)
        {
            // Passes straight through to the data provider; any null result or failure comes from
            // there unchanged.
            return await PartyDocumentProvider.AddImageAsync(sourcePath, partyId);
        }

        /// <summary>
        /// Adds a new image document by providing the raw bytes of an image.
        /// </summary>
        public static async Task<ImageModel?> AddImageFromBytesAsync(byte[] bytes, string suggestedFileName, string partyId, string? companyId = null)
        {
            // The company id is optional and forwarded as given, so a null reaches the provider
            // when the caller leaves it out.
            return await PartyDocumentProvider.AddImageFromBytesAsync(bytes, suggestedFileName, partyId, companyId);
        }

        /// <summary>
        /// Gets all images belonging to a party.
        /// </summary>
        public static async Task<List<ImageModel>?> GetImagesAsync(string partyId)
        {
            return await PartyDocumentProvider.GetImagesAsync(partyId);
        }

        /// <summary>
        /// Deletes an image record.
        /// </summary>
        public static async Task DeleteImageAsync(ImageModel? record)
        {
            // A null record is forwarded as is; this layer does not check it first.
            await PartyDocumentProvider.DeleteImageAsync(record);
        }
    }
}
