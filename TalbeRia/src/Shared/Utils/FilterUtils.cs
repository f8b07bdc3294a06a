/*
 * Builds file-dialog filter entries for the image formats GDI+ can encode, and formats filter
 * strings from a display name and one or more extensions.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using TWL4qSa9t8FWMgik5O;

namespace TalbeRia.Shared.Utils {
    public static class FilterUtils {
        public static IEnumerable<FileDialogFilter> GetSupportedImageFormatsFilter() {
            var imageEncoders = ImageCodecInfo.GetImageEncoders();
            foreach (var codec in imageEncoders) {
                // Drops the first 8 characters of the codec name, replaces one substring with
                // another and trims to form the display name. FilenameExtension is passed through
                // unchanged. The method is an iterator, so encoders are read only when the result
                // is first enumerated.
                var name = codec.CodecName.Substring(8).Replace(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1958), EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1972)).Trim();
                yield return new FileDialogFilter(name, new[] { codec.FilenameExtension });
            }
        }

        public static string FormatFilter(string name, string extention) {
            return string.Format(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1494), name, extention);
        }

        public static string FormatFilter(string name, params string[] extentions) {
            // The extension list is joined twice, with two different separators, and both joined
            // strings go into the format together with the name.
            return string.Format(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1524), name, string.Join(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1554), extentions),
                                 string.Join(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1560), extentions));
        }
    }
}
