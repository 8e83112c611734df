/*
 * Gathers image-format helpers: picking a web output extension for a source extension, converting
 * images to and from bytes, choosing PNG when transparency would otherwise be lost, and reading
 * WebP headers for size, animation flag and encoding without decoding pixels. The WebP reader
 * walks the RIFF chunks of a seekable stream and restores the stream's position afterwards. The
 * path and FileInfo overloads open the file and delegate to it, and the dimension helpers fall
 * back to ImageHelper when that read fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Images;

public static class ProducerImageHelper
{
	public enum WebPEncodingType
	{
		Unknown,
		Lossy,
		Lossless
	}

	public readonly struct WebPImageInfo
	{
		public static WebPImageInfo Empty { get; } = new WebPImageInfo(Size.Empty, isAnimated: false, WebPEncodingType.Unknown);

		public Size Size { get; }

		public bool IsAnimated { get; }

		public WebPEncodingType Encoding { get; }

		public WebPImageInfo(Size size, bool isAnimated, WebPEncodingType encoding = WebPEncodingType.Unknown)
		{
			Size = size;
			IsAnimated = isAnimated;
			Encoding = encoding;
		}
	}

	private static volatile StringStringDictionary _imageTypesMap;

	private static StringStringDictionary imageTypesMap
	{
		get
		{
			if (_imageTypesMap == null)
			{
				var stringStringDictionary = new StringStringDictionary { 
                    ["bmp"] = "png", 
                    ["gif"] = "gif", 
                    ["jpg"] = "jpg", 
                    ["jpeg"] = "jpg", 
                    ["png"] = "png", 
                    ["webp"] = "webp", 
                    ["tiff"] = "png", 
                    ["tif"] = "png", 
                    ["emf"] = "png",
                    ["wmf"] = "png",
                    ["ico"] = "png", 

                    ["svg"] = "svg",
                };
				// Concurrent first callers may each build a dictionary, but CompareExchange
				// publishes only the first, so all callers then read the same instance.
				Interlocked.CompareExchange(ref _imageTypesMap, stringStringDictionary, null);
			}
			return _imageTypesMap;
		}
	}

	public static readonly string[] BaseProcessableImageExtensions = new[] { ".jpg", ".jpeg", ".jpe", ".png", ".gif", ".webp" };

    public static readonly string[] ImportableRasterImageExtensions = new[] { ".bmp", ".tif", ".tiff", ".png", ".gif", ".jpg", ".jpeg", ".jpe", ".webp" };

    public static string GetBestWebTypeForFileType(string extension)
	{
		// Dots are trimmed and case is folded before lookup, so ".TIFF" becomes "tiff", maps to
		// "png" and returns ".png". Any extension not in the map, such as "xyz", also yields
		// ".png", while null throws.
		extension = extension?.Trim('.').ToLowerInvariant();
		if (extension == null)
		{
			throw new ArgumentNullException("extension");
		}
		extension = (imageTypesMap.ContainsKey(extension) ? imageTypesMap[extension] : "png");
		if (string.IsNullOrEmpty(extension))
		{
			extension = "png";
		}
		return $".{extension}";
	}

	public static byte[] SaveToBytes(this Image image, ImageFormat imageFormat = null)
	{
		if (image == null)
		{
			return null;
		}
		using (var memoryStream = new MemoryStream())
		{
			// Without an explicit format the image is encoded as PNG.
			image.Save(memoryStream, imageFormat ?? ImageFormat.Png);
			return memoryStream.ToArray();
		}
	}

	public static Image LoadFromBytes(byte[] bytes)
	{
		if (bytes == null || bytes.Length <= 0)
		{
			return null;
		}
		// The stream is left open because the returned Image reads from it for its whole lifetime.
		return Image.FromStream(new MemoryStream(bytes));
	}

	public static bool IsWebPImageFilePath(string filePath)
	{
		if (string.IsNullOrEmpty(filePath))
		{
			return false;
		}
		return ZetaShortPaths.ZspPathHelper.GetExtension(filePath).EqualsNoCase(".webp");
	}

	public static bool TryGetWebPImageDimensions(string filePath, out Size size)
	{
		size = Size.Empty;
		if (!IsWebPImageFilePath(filePath) || !File.Exists(filePath))
		{
			return false;
		}
		using FileStream stream = File.OpenRead(filePath);
		return TryGetWebPImageDimensions(stream, out size);
	}

    public static bool TryGetWebPImageDimensions(FileInfo filePath, out Size size)
    {
        return TryGetWebPImageDimensions(filePath?.FullName, out size);
    }

    public static Size GetImageDimensionsIntelli(FileInfo filePath)
    {
        ArgumentNullException.ThrowIfNull(filePath);

        // A WebP file whose header cannot be parsed also falls through to ImageHelper.
        if (!TryGetWebPImageDimensions(filePath, out var size))
        {
            return ImageHelper.GetImageDimensions(filePath);
        }

        return size;
    }

    public static Size GetImageDimensionsIntelli(string filePath)
    {
        if (!TryGetWebPImageDimensions(filePath, out var size))
        {
            return ImageHelper.GetImageDimensions(filePath);
        }

        return size;
    }

    public static bool TryGetWebPImageDimensions(Stream stream, out Size size)
	{
		if (TryGetWebPImageInfo(stream, out var info))
		{
			size = info.Size;
			return true;
		}
		size = Size.Empty;
		return false;
	}

	public static bool CanProcessWebPImageFilePath(string filePath)
	{
		if (IsWebPImageFilePath(filePath) && TryGetWebPImageInfo(filePath, out WebPImageInfo info))
		{
			// Animated WebP files give false, and so does a missing, non-WebP or unparseable file.
			return !info.IsAnimated;
		}
		return false;
	}

	public static bool ShouldUsePngForTransparency(Image image, string preferredExtension, bool forceTransparentOutput = false)
	{
		ArgumentNullException.ThrowIfNull(image);

		// If the preferred format already keeps alpha, no switch is needed. With ".jpg", for
		// example, PNG is chosen when forced or when any pixel is not fully opaque.
		if (ImageExtensionSupportsTransparency(preferredExtension))
		{
			return false;
		}
		return forceTransparentOutput || HasTransparentPixels(image);
	}

	public static bool ImageExtensionSupportsTransparency(string extension)
	{
		if (string.IsNullOrWhiteSpace(extension))
		{
			return false;
		}
		string normalizedExtension = extension.Trim().TrimStart('.').ToLowerInvariant();
		if (!(normalizedExtension == "png") && !(normalizedExtension == "webp"))
		{
			return false;
		}
		return true;
	}

	public static bool HasTransparentPixels(Image image)
	{
		ArgumentNullException.ThrowIfNull(image);

		if (image.Width <= 0 || image.Height <= 0)
		{
			return false;
		}
		using Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			graphics.DrawImage(image, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
		}
		Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
		BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		try
		{
			// Stride is negative for bottom-up bitmaps, so its magnitude is used. The checked
			// multiplication throws OverflowException instead of wrapping for a huge image.
			int stride = Math.Abs(bitmapData.Stride);
			int byteCount = checked(stride * bitmapData.Height);
			byte[] pixelBytes = new byte[byteCount];
			Marshal.Copy(bitmapData.Scan0, pixelBytes, 0, byteCount);
			for (int i = 0; i < bitmapData.Height; i++)
			{
				int rowStart = i * stride;
				for (int j = 0; j < bitmapData.Width; j++)
				{
					// Each pixel sits in memory as blue, green, red, alpha, so alpha is byte 3.
					// With a stride of 400, pixel 10 of row 2 has its alpha at 2*400 + 10*4 + 3 =
					// 843.
					int alphaIndex = rowStart + j * 4 + 3;
					if (pixelBytes[alphaIndex] < byte.MaxValue)
					{
						return true;
					}
				}
			}
			return false;
		}
		finally
		{
			bitmap.UnlockBits(bitmapData);
		}
	}

	public static bool IsAnimatedWebPImageFilePath(string filePath)
	{
		if (IsWebPImageFilePath(filePath) && TryGetWebPImageInfo(filePath, out WebPImageInfo info))
		{
			return info.IsAnimated;
		}
		return false;
	}

	public static bool TryGetWebPImageInfo(string filePath, out WebPImageInfo info)
	{
		info = WebPImageInfo.Empty;
		if (!IsWebPImageFilePath(filePath) || !File.Exists(filePath))
		{
			return false;
		}
		using FileStream stream = File.OpenRead(filePath);
		return TryGetWebPImageInfo(stream, out info);
	}

    public static bool TryGetWebPImageInfo(FileInfo filePath, out WebPImageInfo info)
    {
        return TryGetWebPImageInfo(filePath?.FullName, out info);
    }

    public static bool TryGetWebPImageInfo(Stream stream, out WebPImageInfo info)
	{
		info = WebPImageInfo.Empty;
		// Seeking is required because chunks are skipped by setting Position. Streams shorter than
		// 30 bytes are rejected up front.
		if (stream == null || !stream.CanRead || !stream.CanSeek || stream.Length < 30)
		{
			return false;
		}
		long position = stream.Position;
		try
		{
			using BinaryReader binaryReader = new BinaryReader(stream, Encoding.ASCII, leaveOpen: true);
			// A WebP file starts with "RIFF", a 32-bit size that is not needed here, and "WEBP".
			// BinaryReader reads integers little-endian, as RIFF stores them.
			if (readFourCc(binaryReader) != "RIFF")
			{
				return false;
			}
			binaryReader.ReadUInt32();
			if (readFourCc(binaryReader) != "WEBP")
			{
				return false;
			}
			Size size = Size.Empty;
			bool isAnimated = false;
			WebPEncodingType encoding = WebPEncodingType.Unknown;
			// Each chunk is a four-character id, a 32-bit payload size and the payload. The loop
			// stops once fewer than 8 bytes remain for another header, and any unlisted chunk id
			// is skipped whole.
			while (stream.Position + 8 <= stream.Length)
			{
				string chunkId = readFourCc(binaryReader);
				uint chunkSize = binaryReader.ReadUInt32();
				long payloadStart = stream.Position;
				switch (chunkId)
				{
				case "VP8X":
					if (chunkSize < 10)
					{
						break;
					}
					byte flags = binaryReader.ReadByte();
					binaryReader.ReadBytes(3);
					// Canvas sizes are stored minus one in 24 bits, so bytes 7F 02 00 give 0x027F
					// + 1 = 640. Bit 0x02 of the flags byte marks an animation.
					int canvasWidth = 1 + readUInt24(binaryReader);
					int canvasHeight = 1 + readUInt24(binaryReader);
					size = new Size(canvasWidth, canvasHeight);
					isAnimated = (flags & 2) != 0;
					break;
				case "VP8 ":
				{
					if (chunkSize < 10)
					{
						break;
					}
					// Skips the 3-byte frame tag and 3-byte start code. The top two bits of each
					// 16-bit dimension hold a scale value and are masked off.
					binaryReader.ReadBytes(6);
					int width = binaryReader.ReadUInt16() & 0x3FFF;
					int height = binaryReader.ReadUInt16() & 0x3FFF;
					// Once a size is set, for example from an earlier VP8X chunk, the frame's own
					// size does not replace it.
					if (size.IsEmpty)
					{
						size = new Size(width, height);
					}
					encoding = WebPEncodingType.Lossy;
					break;
				}
				case "VP8L":
				{
					if (chunkSize < 5)
					{
						break;
					}
					// A lossless bitstream must begin with the signature byte 0x2F; any other
					// value ends the parse with false.
					if (binaryReader.ReadByte() != 47)
					{
						return false;
					}
					byte byte0 = binaryReader.ReadByte();
					byte byte1 = binaryReader.ReadByte();
					byte byte2 = binaryReader.ReadByte();
					byte byte3 = binaryReader.ReadByte();
					// Both dimensions are 14-bit values stored minus one. Width takes byte0 and
					// the low 6 bits of byte1; height takes the top 2 bits of byte1, byte2 and the
					// low 4 bits of byte3. So byte0 0xFF with byte1 0x01 gives width 1 + 256 + 255
					// = 512.
					int width = 1 + ((byte1 & 0x3F) << 8) + byte0;
					int height = 1 + ((byte3 & 0xF) << 10) + (byte2 << 2) + ((byte1 & 0xC0) >> 6);
					if (size.IsEmpty)
					{
						size = new Size(width, height);
					}
					encoding = WebPEncodingType.Lossless;
					break;
				}
				}
				// Payloads are padded to even length, so after a chunk of size 11 the next header
				// starts 12 bytes past the payload start. A target before the bytes already read,
				// or past the end, rejects the file.
				long nextChunkPosition = payloadStart + chunkSize + chunkSize % 2;
				if (nextChunkPosition < stream.Position || nextChunkPosition > stream.Length)
				{
					return false;
				}
				stream.Position = nextChunkPosition;
			}
			info = new WebPImageInfo(size, isAnimated, encoding);
			// info is filled even on false, but success needs a positive width and height. A file
			// with only unlisted chunks ends with an empty size.
			return size.Width > 0 && size.Height > 0;
		}
		catch (EndOfStreamException)
		{
			return false;
		}
		finally
		{
			// Restoring the caller's position also covers the early returns and a truncated stream
			// caught as EndOfStreamException.
			stream.Position = position;
		}
	}

    public static bool IsProcessableImageFilePath(string filePath, bool allowSvg = true)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            return false;
        }
        string ext = ZetaShortPaths.ZspPathHelper.GetExtension(filePath);
        // The base list is copied so that adding ".svg" never changes the shared static array.
        var extensions = new List<string>(BaseProcessableImageExtensions);
        if (allowSvg)
        {
            extensions.Add(".svg");
        }
        return extensions.Any((string g) => g.EqualsNoCase(ext));
    }

    private static string readFourCc(BinaryReader reader)
	{
		// Near the end of the stream ReadBytes returns fewer than 4 bytes, giving a shorter string
		// that matches no id.
		return Encoding.ASCII.GetString(reader.ReadBytes(4));
	}

	private static int readUInt24(BinaryReader reader)
	{
		byte byte0 = reader.ReadByte();
		byte byte1 = reader.ReadByte();
		byte byte2 = reader.ReadByte();
		return byte0 | (byte1 << 8) | (byte2 << 16);
	}
}
