/*
 * Holds the display strings for one template and an optional thumbnail kept as raw bytes with an
 * SVG flag. The two getters wrap those bytes in the matching image holder, so at most one of them
 * returns non-null.
 */
using System.Diagnostics;
using NorvoFen.RuntimeBase.Images;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading
{
	[DebuggerDisplay("{UIName}, {ArticleStyleName}")]
	public sealed class ItemTemplate
	{
		public string UIName { get; set; }

		public string FileNameNoExt { get; set; }

		public string ArticleStyleName { get; set; }

		public string TextCode { get; set; }

		public string RequiredPageFileType { get; set; }

		public string ReadFromFilePath { get; set; }

		internal byte[] ThumbImageBytes { private get; set; }

		internal bool ThumbImageIsSvg { get; set; }

		public MemoryStreamBitmapImageHolder GetThumbBitmapImage()
		{
			// Null or empty bytes give null from both getters, and so does a format that does not
			// match the flag.
			if (!ThumbImageIsSvg && ThumbImageBytes?.Length > 0)
			{
				return new MemoryStreamBitmapImageHolder(ThumbImageBytes);
			}

			return null;
		}

		public MemoryStreamSvgImageHolder GetThumbSvgImage()
		{
			if (ThumbImageIsSvg && ThumbImageBytes?.Length > 0)
			{
				return new MemoryStreamSvgImageHolder(ThumbImageBytes);
			}

			return null;
		}
	}
}
