/*
 * Stores transaction images as rows that carry the file bytes and the head id. Adding builds the
 * row and saves it, and listing turns rows into ImageModels. Deleting removes a row by its id.
 */
using EntityLayer.TableEntity;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.DataProvider
{
    /// <summary>
    /// Images of a transaction, each stored with its bytes in a TransactionDocument row tied to
    /// the head. The calls finish before they return, as PartyDocumentProvider's do.
    /// </summary>
    public static class TransactionDocumentProvider
    {
        public static Task<ImageModel> AddImageAsync(string sourcePath, string headId)
        {
            // Only the file name is stored, without its folder, and the whole file is read into
            // memory; a missing file throws here, before any task exists.
            return AddImageFromBytesAsync(File.ReadAllBytes(sourcePath), Path.GetFileName(sourcePath), headId);
        }

        public static Task<ImageModel> AddImageFromBytesAsync(byte[] bytes, string suggestedFileName, string headId)
        {
            // Both Id and Guid are new for each call, so adding the same file twice stores two
            // rows.
            var document = new TransactionDocumentEntity { Id = Guid.NewGuid().ToString(), Guid = Guid.NewGuid(), Data = bytes, FileName = suggestedFileName, TransactionHeadEntityId = headId };
            // A failed save is logged by TableProvider, and the task's result is then null.
            return Task.FromResult(TableProvider<TransactionDocumentEntity>.Add(document) ? ToImageModel(document) : null);
        }

        public static Task<List<ImageModel>> GetImagesAsync(string headId)
        {
            return Task.FromResult(TableProvider<TransactionDocumentEntity>.List(x => x.TransactionHeadEntityId == headId).Select(ToImageModel).ToList());
        }

        public static Task DeleteImageAsync(ImageModel record)
        {
            // ExecuteDelete runs its delete at once, so the SaveChanges that Save calls afterwards
            // has nothing to write; an id with no row deletes nothing.
            TableProvider<TransactionDocumentEntity>.Save(context => context.TransactionDocuments.Where(x => x.Id == record.Id).ExecuteDelete());
            return Task.CompletedTask;
        }

        private static ImageModel ToImageModel(TransactionDocumentEntity document)
        {
            // Size is the number of bytes in Data.
            return new ImageModel { Id = document.Id, Data = document.Data, Size = document.Data.Length, FileName = document.FileName, RefrenceId = document.TransactionHeadEntityId, CreatedTime = document.CreatedTime };
        }
    }
}
