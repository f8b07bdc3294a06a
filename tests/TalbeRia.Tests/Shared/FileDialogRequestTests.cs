/*
 * Checks that the image file dialog offers two filters, the first listing the extensions of the
 * installed GDI+ image encoders in their order.
 */
using System.Drawing.Imaging;
using System.Linq;
using TalbeRia.Shared;
using Xunit;

namespace TalbeRia.Tests.Shared
{
    public class FileDialogRequestTests
    {
        [Fact]
        public void TheImageRequestOffersTheExtensionsOfEveryInstalledImageEncoder()
        {
            var request = FileDialogInteractionRequest.CreateImageFileDialogInteractionRequest();

            var encoders = ImageCodecInfo.GetImageEncoders().Select(c => c.FilenameExtension).ToArray();
            // With no encoders the comparison below would pass on an empty list.
            Assert.NotEmpty(encoders);
            Assert.Equal(2, request.Filters.Count);
            Assert.Equal(encoders, request.Filters[0].Extensions);
        }
    }
}
