/*
 * Turns an IBitmap into PNG bytes by saving it to a memory stream, blocking on the Save task with
 * Wait, and then copying out the buffer.
 */
namespace Splat
{
    public static class Utils
    {
        public static byte[] ToBytes(this IBitmap image)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                image.Save(CompressedBitmapFormat.Png, 1, stream).Wait();
                stream.Flush();
                return stream.ToArray();
            }
        }
    }
}
