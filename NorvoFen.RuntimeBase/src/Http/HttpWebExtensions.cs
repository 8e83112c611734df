/*
 * Reads a web response body as a UTF-8 string; it returns null when there is no response or no
 * stream, or when reading fails and ignoreExceptions is true.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace NorvoFen.RuntimeBase.Http
{
    public static class HttpWebExtensions
    {
        public static string AsString(this WebResponse response, bool ignoreExceptions = false)
        {
            if (response == null) return null;

            try
            {
                using (Stream stream = response.GetResponseStream())
                {
                    if (stream == null)
                    {
                        return null;
                    }

                    // The charset the server declares is not consulted; the bytes are always
                    // decoded as UTF-8.
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception) when (ignoreExceptions)
            {
                return null;
            }
        }
    }
}
