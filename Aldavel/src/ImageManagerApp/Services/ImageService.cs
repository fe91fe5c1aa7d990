/*
 * Stores images against a party or transaction reference. Files are copied into an Images folder
 * under the system file path. Metadata, byte uploads, listing and deletion are handed to the party
 * or transaction document managers. Each call that reaches those managers reads DocumentType, so
 * it should be set first, or the field keeps its default value. Listed images also get a preview
 * bitmap built from their bytes.
 */
using BusinessLayer;
using BusinessLayer.Aldavel;
using Common;
using EntityLayer;
using System.IO;

namespace ImageManagerApp.Services
{
    /// <summary>
    /// Routes every call by DocumentType: Party goes to party documents, any other value to
    /// transaction documents.
    /// </summary>
    public class ImageService
    {
        public DocumentType _documentType;
        /// <summary>
        /// The constructor creates this folder when it is absent, so the copies below can assume it
        /// exists.
        /// </summary>
        private readonly string _storagePath = Path.Combine(CommonInfo.SystemFilePath, "Images");

        public ImageService()
        {
            if (!Directory.Exists(_storagePath))
                Directory.CreateDirectory(_storagePath);
        }
        public DocumentType DocumentType
        {
            get { return _documentType; }
            set { _documentType = value; }
        }
        // Save new image and save metadata
        public async Task<string?> SaveImageFromPath(string sourcePath, string refrenceId)
        {
            // Copy file to storage
            string uniqueDest = SaveImagesToTempPath(sourcePath);

            // Prepare metadata
            var info = new FileInfo(uniqueDest);

            // Save metadata to SQLite
            await SaveMetadata(info, refrenceId);

            return uniqueDest; // return new file path
        }

        /// <summary>
        /// Copies sourcePath into the storage folder without overwriting anything. If photo.jpg
        /// exists it tries photo_1.jpg, then photo_2.jpg and so on, and returns the first free
        /// path.
        /// </summary>
        public string? SaveImagesToTempPath(string sourcePath)
        {
            string fileName = Path.GetFileName(sourcePath);
            string destPath = Path.Combine(_storagePath, fileName);

            // Ensure unique filename
            int counter = 1;
            while (File.Exists(destPath))
            {
                string nameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
                string ext = Path.GetExtension(fileName);
                // The counter is added to the original name each time, so the names run photo_1,
                // photo_2 rather than photo_1_2.
                destPath = Path.Combine(_storagePath, $"{nameWithoutExt}_{counter}{ext}");
                counter++;
            }

            File.Copy(sourcePath, destPath);
            return destPath;
        }
        /// <summary>
        /// Hands the bytes to the document manager chosen by DocumentType. It returns a copy
        /// holding only FileName, Id and CreatedTime, with a null time becoming the default
        /// DateTime. It returns null if the manager returned nothing.
        /// </summary>
        public async Task<ImageModel?> SaveImageFromBytes(byte[] data, string suggestedFileName, string Id)
        {
            ImageModel imageModelBL = null;
            if (_documentType == DocumentType.Party)
            {
                imageModelBL = await ManagePartyDocument.AddImageFromBytesAsync(data, suggestedFileName, Id);
            }
            else
            {
                imageModelBL = await ManageTransactionDocument.AddImageFromBytesAsync(data, suggestedFileName, Id);
            }
            if (imageModelBL is not null)
            {
                ImageModel imageModel = new ImageModel()
                {
                    FileName = imageModelBL.FileName,
                    CreatedTime = imageModelBL.CreatedTime.GetValueOrDefault(),
                    Id = imageModelBL.Id
                };
                return imageModel;
            }
            return null;
        }

        /// <summary>
        /// Records the full path of the stored copy against refrenceId with the matching document
        /// manager.
        /// </summary>
        private async Task SaveMetadata(FileInfo info,string refrenceId)
        {
            if (_documentType == DocumentType.Party)
            {
                await ManagePartyDocument.AddImageAsync(info.FullName, refrenceId);
            }
            else
            {
                await ManageTransactionDocument.AddImageAsync(info.FullName, refrenceId);
            }
        }

        // Get all saved images
        public async Task<List<ImageModel>> GetAllImages(string refrenceId)
        {
            List<ImageModel> imageModels = new List<ImageModel>();
            List<ImageModel>? imageModelsBL  = new List<ImageModel>();
            if (_documentType == DocumentType.Party)
            {
                imageModelsBL = await ManagePartyDocument.GetImagesAsync(refrenceId);
            }
            else
            {
                imageModelsBL = await ManageTransactionDocument.GetImagesAsync(refrenceId);
            }
            foreach (ImageModel imageModelBL in imageModelsBL)
            {
                // Each record is copied with its Data kept, and a WPF preview image is built from
                // those same bytes.
                imageModels.Add(new ImageModel
                {
                    Id = imageModelBL.Id,
                    FileName = imageModelBL.FileName,
                    CreatedTime = imageModelBL.CreatedTime.GetValueOrDefault(),
                    Data = imageModelBL.Data,
                    PreviewImage = Aldavel.WPFBasedCommon.ConvertToBitmapImage(imageModelBL.Data)
                });
            }
            return imageModels;
        }


        // Delete image
        public async Task DeleteImage(ImageModel imageModel)
        {
            // The model is passed through unchanged, and only DocumentType decides which manager
            // deletes it.
            if (_documentType == DocumentType.Party)
            {
                await ManagePartyDocument.DeleteImageAsync(imageModel);
            }
            else
            {
                await ManageTransactionDocument.DeleteImageAsync(imageModel);
            }
        }
    }
}
