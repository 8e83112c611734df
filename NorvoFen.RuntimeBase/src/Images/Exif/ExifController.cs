/*
 * Reads title, subject and keywords from an image file's metadata with the WPF imaging decoder and
 * returns them, or null when all three are blank.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace NorvoFen.RuntimeBase.Images.Exif
{
    public static class ExifController
    {
        public static ExifResult GetExif(string imageFilePath)
        {
            var return_ = new ExifResult();
            
            // The file is opened read-only and other readers are allowed; all metadata is read
            // before the stream closes.
            using (var imageStreamSource = new FileStream(imageFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var decoder = BitmapFrame.Create(imageStreamSource);
                var metadata = decoder.Metadata as BitmapMetadata;

                return_.Title = metadata?.Title;
                return_.Caption = metadata?.Subject ?? string.Empty;
                // A keyword entry may hold several values separated by |, which are split, trimmed
                // and flattened. Example: "sea | sky" and "sun" become sea, sky and sun.
                return_.Keywords =
                    metadata?.Keywords
                        ?.SelectMany(k => k.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries))
                        ?.Select(x => x.Trim())
                        ?.ToArray() ?? [];
            }

            return !return_.IsEmpty() ? return_ : null;
        }
    }
}
