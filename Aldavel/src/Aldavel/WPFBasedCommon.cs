/*
 * Static helpers that turn an image file or byte array into raw bytes, a Base64 string or a frozen
 * BitmapImage. The file-path overload of ConvertToBitmapImage reads the file and hands the bytes
 * to the byte-array overload.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Aldavel
{
    public static class WPFBasedCommon
    {

        public static byte[] ConvertImageToByteArray(string imagePath)
        {
            return File.ReadAllBytes(imagePath);
        }


        public static BitmapImage ConvertToBitmapImage(string filePath)
        {
            byte[] imageArray = File.ReadAllBytes(filePath);
            return ConvertToBitmapImage(imageArray);
        }

        public static BitmapImage ConvertToBitmapImage(byte[] imageArray)
        {
            // Null or empty input yields null instead of an exception, so callers must handle a
            // missing image.
            if (imageArray == null || imageArray.Length == 0)
            {
                return null;
            }

            string base64String = Convert.ToBase64String(imageArray);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // The Base64 round trip hands the stream an identical copy of the input bytes.
            image.StreamSource = new MemoryStream(Convert.FromBase64String(base64String));
            image.EndInit();
            image.Freeze(); // Optional: makes the image usable across threads

            return image;
        }

        public static string ConvertToBase64(string filePath)
        {
            byte[] byteArray = File.ReadAllBytes(filePath);
            string base64String = Convert.ToBase64String(byteArray);
            return base64String;
        }

    }

}
