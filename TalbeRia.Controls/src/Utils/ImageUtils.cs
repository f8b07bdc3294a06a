/*
 * Converts between streams, frozen BitmapImage objects and PNG-encoded byte arrays.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace TalbeRia.Controls.Utils
{
    public static class ImageUtils
    {
        public static BitmapImage LoadImage(Stream stream)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the caller may close the stream
            // once this returns.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            // Freezing makes the image immutable so other threads can use it.
            bitmapImage.Freeze();
            return bitmapImage;
        }

        public static byte[] GetImageBytes(BitmapSource source)
        {
            byte[] imageBytes;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The source is written as a single-frame PNG, whatever format it came from.
                PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder
                {
                    Frames = { BitmapFrame.Create(source) }
                };
                pngBitmapEncoder.Save(memoryStream);
                memoryStream.Flush();
                imageBytes = memoryStream.ToArray();
            }

            return imageBytes;
        }
    }
}
