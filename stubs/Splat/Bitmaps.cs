// Stand-in for Splat's drawing part (IBitmap, BitmapLoader, CompressedBitmapFormat): a picture
// is decoded from a stream and encoded again as PNG or JPEG, through System.Drawing.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Splat
{
    public enum CompressedBitmapFormat
    {
        Png,
        Jpeg
    }

    public interface IBitmap
    {
        float Width { get; }

        float Height { get; }

        Task Save(CompressedBitmapFormat format, float quality, Stream target);
    }

    public interface IBitmapLoader
    {
        Task<IBitmap> Load(Stream sourceStream, float? desiredWidth, float? desiredHeight);
    }

    public static class BitmapLoader
    {
        public static IBitmapLoader Current { get; } = new DrawingBitmapLoader();
    }

    internal sealed class DrawingBitmapLoader : IBitmapLoader
    {
        public Task<IBitmap> Load(Stream sourceStream, float? desiredWidth, float? desiredHeight)
        {
            using (var image = Image.FromStream(sourceStream))
            {
                // The copy holds its own pixels, so the caller may close the stream.
                var size = new Size((int)(desiredWidth ?? image.Width), (int)(desiredHeight ?? image.Height));
                return Task.FromResult<IBitmap>(new DrawingBitmap(new Bitmap(image, size)));
            }
        }
    }

    internal sealed class DrawingBitmap : IBitmap
    {
        private readonly Bitmap bitmap;

        public DrawingBitmap(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public float Width => this.bitmap.Width;

        public float Height => this.bitmap.Height;

        public Task Save(CompressedBitmapFormat format, float quality, Stream target)
        {
            if (format == CompressedBitmapFormat.Png)
            {
                this.bitmap.Save(target, ImageFormat.Png);
            }
            else
            {
                // Quality runs from 0 to 1, the JPEG encoder's from 0 to 100.
                var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                var parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)(quality * 100));
                this.bitmap.Save(target, codec, parameters);
            }

            return Task.CompletedTask;
        }
    }
}
