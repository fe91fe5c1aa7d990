using EntityLayer.TableEntity;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.DataProvider
{
    /// <summary>
    /// Images of a party, each stored with its bytes in a PartyDocument row. The calls finish
    /// before they return, so a caller may wait on them from the screen's thread.
    /// </summary>
    public static class PartyDocumentProvider
    {
        /// <summary>
        /// sourcePath is the copy the caller keeps under the files path; the row holds its bytes.
        /// </summary>
        public static Task<ImageModel> AddImageAsync(string sourcePath, string partyId)
        {
            return AddImageFromBytesAsync(File.ReadAllBytes(sourcePath), Path.GetFileName(sourcePath), partyId, null);
        }

        public static Task<ImageModel> AddImageFromBytesAsync(byte[] bytes, string suggestedFileName, string partyId, string companyId)
        {
            var document = new PartyDocumentEntity { Id = Guid.NewGuid().ToString(), Guid = Guid.NewGuid(), Data = bytes, FileName = suggestedFileName, PartnerId = partyId, CompanyId = companyId };
            return Task.FromResult(TableProvider<PartyDocumentEntity>.Add(document) ? ToImageModel(document) : null);
        }

        public static Task<List<ImageModel>> GetImagesAsync(string partyId)
        {
            return Task.FromResult(TableProvider<PartyDocumentEntity>.List(x => x.PartnerId == partyId).Select(ToImageModel).ToList());
        }

        public static Task DeleteImageAsync(ImageModel record)
        {
            TableProvider<PartyDocumentEntity>.Save(context => context.PartyDocuments.Where(x => x.Id == record.Id).ExecuteDelete());
            return Task.CompletedTask;
        }

        private static ImageModel ToImageModel(PartyDocumentEntity document)
        {
            return new ImageModel { Id = document.Id, Data = document.Data, Size = document.Data.Length, FileName = document.FileName, RefrenceId = document.PartnerId, CreatedTime = document.CreatedTime };
        }
    }
}
