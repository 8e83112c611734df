/*
 * Decides whether a file's content matches what its extension claims, using known signatures for
 * PNG, GIF, JPEG and WebP. WebP is checked at fixed positions; the other types are checked by
 * converting hex signatures with HexEncoding and searching the content for them with
 * IndexOfPattern. Any other extension gives false.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NorvoFen.RuntimeBase.Images.Compression.Implementations
{
    internal static class MagicBytesChecker
    {
        public static bool IsReallyType(string filePath, byte[] content)
        {
            var headers = new List<string>();
            // The extension is compared without regard to case.
            var extension = Path.GetExtension(filePath).ToLowerInvariant();

            if (extension == ".webp")
            {
                // A WebP file has the four bytes RIFF at offset 0 and WEBP at offset 8, with a
                // 4-byte size field between them, so at least 12 bytes are needed.
                return content.Length >= 12 &&
                    content[0] == 'R' && content[1] == 'I' && content[2] == 'F' && content[3] == 'F' &&
                    content[8] == 'W' && content[9] == 'E' && content[10] == 'B' && content[11] == 'P';
            }

            switch (extension)
            {
                case ".png":
                    {
                        headers.Add("89504E470D0A");
                        break;
                    }

                case ".gif":
                    {
                        headers.Add("474946383961");
                        headers.Add("474946383761");
                        break;
                    }

                case ".jpg":
                case ".jpeg":
                case ".jpe":
                    {
                        headers.Add("FFD8FFFE");
                        headers.Add("FFD8FFE1");
                        headers.Add("FFD8FFE0");
                        headers.Add("FFD8FFEE");
                        headers.Add("FFD8FFFE00");
                        headers.Add("FFD8FFDB");
                        headers.Add("FFD8FFE000");
                        break;
                    }
            }

            // No signature means the extension is not one of the supported types.
            if (headers.Count <= 0)
            {
                return false;
            }

            foreach (var header in headers)
            {
                var headerValues = HexEncoding.GetBytes(header);
                // The length test skips the search when the content is shorter than the signature;
                // IndexOfPattern searches all of content, not only offset 0.
                if (content.Length >= headerValues.Length && IndexOfPattern(content, headerValues) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Goes through array once and returns the start index of the first occurrence of pattern,
        /// or -1. foundIndex is the index of the current array element and curLength the number of
        /// pattern elements matched so far, so the start is foundIndex - curLength. Example: with
        /// pattern FF D8 at the start of array, the loop stops at index 2 with curLength 2, giving
        /// 0. On a mismatch only the pattern enumerator restarts; the array position is not
        /// rewound.
        /// </summary>
        static int IndexOfPattern<T>(IList<T> array, IList<T> pattern)
        {
            var awEnumerator = array.GetEnumerator();
            var pwEnumerator = pattern.GetEnumerator();
            int foundIndex = -1, curLength = 0;
            bool result;

            while (true)
            {
                if (!awEnumerator.MoveNext())
                {
                    // The array has ended, and the pattern counts as found only if it is used up
                    // too; the increment puts foundIndex one past the last element, as on the
                    // other exit.
                    if (!pwEnumerator.MoveNext())
                    {
                        foundIndex++;
                        result = true;
                        break;
                    }

                    result = false;
                    break;
                }

                foundIndex++;

                // The pattern ran out before the array did, so every pattern element has matched.
                if (!pwEnumerator.MoveNext())
                {
                    result = true;
                    break;
                }

                curLength++;

                // ReSharper disable once CompareNonConstrainedGenericWithNull
                // ReSharper disable once PossibleNullReferenceException
                if (awEnumerator.Current != null && !awEnumerator.Current.Equals(pwEnumerator.Current))
                {
                    // After a mismatch, matching starts again from the first pattern element at
                    // the next array element.
                    pwEnumerator = pattern.GetEnumerator();
                    curLength = 0;
                }
            }

            return result ? foundIndex - curLength : -1;
        }
    }
}
