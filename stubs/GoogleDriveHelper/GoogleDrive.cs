// Stand-in for the GoogleDriveHelper library (Google Drive, not reachable): the members the program calls,
// over a local folder. A folder's or file's id is its path below that folder, with '/' between the parts.
namespace GoogleDriveHelper.GoogleDrive
{
    public static class InitGoogleDrive
    {
        /// <summary>The folder new files are uploaded into.</summary>
        public static string folderId;

        /// <summary>The local folder that stands for the drive.</summary>
        public static string LocalFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GoogleDriveHelper");

        internal static string PathOf(string id)
        {
            return Path.Combine(LocalFolder, (id ?? "").Replace('/', Path.DirectorySeparatorChar));
        }

        internal static string IdOf(string path)
        {
            return Path.GetRelativePath(LocalFolder, path).Replace(Path.DirectorySeparatorChar, '/');
        }
    }

    public class UploadOnGoogleDrive
    {
        /// <summary>Replaces the file with the given id, or, with none, adds the file to InitGoogleDrive.folderId. Returns the file's id.</summary>
        public string UploadFilesToDrive(string filePath, string fileId)
        {
            string target = string.IsNullOrEmpty(fileId)
                ? Path.Combine(InitGoogleDrive.PathOf(InitGoogleDrive.folderId), Path.GetFileName(filePath))
                : InitGoogleDrive.PathOf(fileId);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(filePath, target, true);
            return InitGoogleDrive.IdOf(target);
        }

        /// <summary>As UploadFilesToDrive; the mobile number names the store the file belongs to.</summary>
        public Task<string> UploadFilesToDriveAsync(string filePath, string fileId, string mobileNumber)
        {
            return Task.Run(() => UploadFilesToDrive(filePath, fileId));
        }

        /// <summary>Creates the folder under the parent folder and returns its id.</summary>
        public Task<string> CreateFolderAsync(string parentFolderId, string folderName)
        {
            string path = Path.Combine(InitGoogleDrive.PathOf(parentFolderId), folderName);
            Directory.CreateDirectory(path);
            return Task.FromResult(InitGoogleDrive.IdOf(path));
        }
    }

    public class DownloadFromGoogleDrive
    {
        /// <summary>Copies the first file of that name anywhere on the drive to the output path.</summary>
        public bool DownloadFile(string fileName, string outputFilePath, out string message, out string fileId)
        {
            fileId = null;
            string found = Directory.Exists(InitGoogleDrive.LocalFolder)
                ? Directory.EnumerateFiles(InitGoogleDrive.LocalFolder, fileName, SearchOption.AllDirectories).FirstOrDefault()
                : null;
            if (found == null)
            {
                message = "File not found: " + fileName;
                return false;
            }
            File.Copy(found, outputFilePath, true);
            fileId = InitGoogleDrive.IdOf(found);
            message = "";
            return true;
        }

        public bool DownloadFileWithId(string fileId, string outputFilePath)
        {
            string path = InitGoogleDrive.PathOf(fileId);
            if (!File.Exists(path))
            {
                return false;
            }
            File.Copy(path, outputFilePath, true);
            return true;
        }
    }

    public class SearchFiles
    {
        /// <summary>The id of the first folder of that name anywhere on the drive, or null.</summary>
        public Task<string> IsDirectoryExistAsync(string folderName, bool isFolder)
        {
            string found = Directory.Exists(InitGoogleDrive.LocalFolder)
                ? Directory.EnumerateDirectories(InitGoogleDrive.LocalFolder, folderName, SearchOption.AllDirectories).FirstOrDefault()
                : null;
            return Task.FromResult(found == null ? null : InitGoogleDrive.IdOf(found));
        }
    }
}
