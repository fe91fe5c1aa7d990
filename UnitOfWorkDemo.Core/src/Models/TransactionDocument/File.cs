/*
 * Holds file bytes, name and extension; here, File means this class, not System.IO.File.
 */
using System.IO;

namespace UnitOfWorkDemo.Core.Models.TransactionDocument
{
    public class File
    {
        public byte[] Data { get; set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
    }
}
