/*
 * Exposes the image attachments of a transaction head as static async calls. Each call awaits the
 * matching TransactionDocumentProvider operation and returns its result unchanged, with no checks
 * or state of its own. Images are added from a file path or from bytes with a suggested file name,
 * listed by head id, and deleted by passing an ImageModel record.
 */
using DataLayer.DataProvider;
using EntityLayer.TableEntity;

namespace BusinessLayer.Aldavel
{
    public class ManageTransactionDocument
    {
        public static async Task<ImageModel> AddImageAsync(string sourcePath, string headId)
        {
            return await TransactionDocumentProvider.AddImageAsync(sourcePath, headId);
        }

        public static async Task<ImageModel> AddImageFromBytesAsync(byte[] bytes, string suggestedFileName, string headId)
        {
            return await TransactionDocumentProvider.AddImageFromBytesAsync(bytes, suggestedFileName, headId);
        }

        public static async Task<List<ImageModel>> GetImagesAsync(string headId)
        {
            return await TransactionDocumentProvider.GetImagesAsync(headId);
        }

        public static async Task DeleteImageAsync(ImageModel record)
        {
            await TransactionDocumentProvider.DeleteImageAsync(record);
        }
    }
}
