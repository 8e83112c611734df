/*
 * Extends WebClient with pairs of Uri and string overloads that send a body in one form and take
 * the response in another: string to bytes, string to file, bytes to string and file to string.
 * Text is encoded and decoded with the client's Encoding property in both directions, so set it
 * before calling when the server expects or returns another encoding. The content-type helpers
 * write into the Headers collection and are meant to be called before the upload methods.
 */
using System;
using System.IO;
using System.Net;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Http
{
    /// <summary>
    /// for HTTP and HTTPS requests, this class wraps WebClient and makes a few operations,
    /// that ought to be possible in WebClient, possible.
    /// 
    /// For everything else, see System.Net.WebClient.
    /// </summary>
    public sealed class WebClientEnhanced : WebClient
    {
        public void SetContentType(string contentType)
        {
            Headers[HttpRequestHeader.ContentType] = contentType;
        }

        public void SetContentTypeJson()
        {
            SetContentType("application/json");
        }

        public void SetContentTypeBinary()
        {
            SetContentType("application/octet-stream");
        }

        public byte[] UploadStringThenDownloadBytes(Uri address, string data)
        {
            // UploadData uses POST when no method is given; the string-returning methods decode
            // with this same Encoding, so both sides of a round trip agree.
            return UploadData(address, base.Encoding.GetBytes(data));
        }

        public byte[] UploadStringThenDownloadBytes(string address, string data)
        {
            return UploadData(address, base.Encoding.GetBytes(data));
        }

        public void UploadStringThenDownloadFile(Uri address, string data, string fileName)
        {
            // The whole response is held in memory as a byte array before it is written to
            // fileName.
            new FileInfo(fileName).WriteAllBytes(UploadStringThenDownloadBytes(address, data));
        }

        public void UploadStringThenDownloadFile(string address, string data, string fileName)
        {
            new FileInfo(fileName).WriteAllBytes(UploadStringThenDownloadBytes(address, data));
        }

        public string UploadBytesThenDownloadString(Uri address, byte[] data)
        {
            return base.Encoding.GetString(UploadData(address, data));
        }

        public string UploadBytesThenDownloadString(string address, byte[] data)
        {
            return base.Encoding.GetString(UploadData(address, data));
        }

        public string UploadFileThenDownloadString(Uri address, string fileName)
        {
            // UploadFile sends the file's contents; the returned bytes are decoded with Encoding,
            // not with any charset named in the response.
            return base.Encoding.GetString(UploadFile(address, fileName));
        }

        public string UploadFileThenDownloadString(string address, string fileName)
        {
            return base.Encoding.GetString(UploadFile(address, fileName));
        }
    }
}
