/*
 * Applies 3x3 convolution filters to 24-bit bitmaps in place. Smooth and Sharpen each fill a
 * ConvMatrix with weights and pass it to Conv3X3. Conv3X3 reads each pixel's neighbourhood from a
 * copy of the bitmap and writes the weighted, clamped result back into the original.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public static class BitmapFilter
	{
		private static unsafe void Conv3X3(Bitmap b, ConvMatrix m)
		{
			// Avoid divide by zero errors
			if (0 == m.Factor) 
				return;

			// Neighbours are read from this copy, so each output is computed from unfiltered
			// pixels rather than from pixels already written in this pass.
			Bitmap bSrc = (Bitmap)b.Clone();

			// GDI+ still lies to us - the return format is BGR, NOT RGB.
			BitmapData bmData = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			BitmapData bmSrc = bSrc.LockBits(new Rectangle(0, 0, bSrc.Width, bSrc.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

			int stride = bmData.Stride;
			// stride2 points at the bottom row of the 3x3 window, two rows below the row p and
			// pSrc point to.
			int stride2 = stride * 2;
			
			IntPtr Scan0 = bmData.Scan0;
			IntPtr SrcScan0 = bmSrc.Scan0;
			
			unsafe 
			{
				byte *p = (byte *)(void *)Scan0;
				byte *pSrc = (byte *)(void *)SrcScan0;
				
				// The inner loop covers width-2 pixels, so this skips the last two pixels and the
				// padding of each row. For example, width 10 with a stride of 32 gives 32 - 24 = 8.
				int nOffset = stride - (b.Width - 2)*3;
				int nWidth = b.Width - 2;
				int nHeight = b.Height - 2;
				
				int nPixel;

				for(int y=0; y < nHeight; ++y) 
				{
					for (int x=0; x < nWidth; ++x )
					{

						// In BGR order the red byte is at offset 2, so 2, 5 and 8 are the red
						// bytes of the window's three columns. C# integer division truncates
						// before Offset is added.
						nPixel = ( ( ( (pSrc[2] * m.TopLeft) + (pSrc[5] * m.TopMid) + (pSrc[8] * m.TopRight) +
							(pSrc[2 + stride] * m.MidLeft) + (pSrc[5 + stride] * m.Pixel) + (pSrc[8 + stride] * m.MidRight) +
							(pSrc[2 + stride2] * m.BottomLeft) + (pSrc[5 + stride2] * m.BottomMid) + (pSrc[8 + stride2] * m.BottomRight)) / m.Factor) + m.Offset);
				
						if (nPixel < 0) nPixel = 0;
						if (nPixel > 255) nPixel = 255; 

						// The window's centre is one row down and one pixel right, so the
						// outermost rows and columns are never written.
						p[5 + stride] = (byte)nPixel;

						nPixel = ( ( ( (pSrc[1] * m.TopLeft) + (pSrc[4] * m.TopMid) + (pSrc[7] * m.TopRight) +
							(pSrc[1 + stride] * m.MidLeft) + (pSrc[4 + stride] * m.Pixel) + (pSrc[7 + stride] * m.MidRight) +
							(pSrc[1 + stride2] * m.BottomLeft) + (pSrc[4 + stride2] * m.BottomMid) + (pSrc[7 + stride2] * m.BottomRight)) / m.Factor) + m.Offset);
				
						if (nPixel < 0) nPixel = 0;
						if (nPixel > 255) nPixel = 255;

						p[4 + stride] = (byte)nPixel;

						nPixel = ( ( ( (pSrc[0] * m.TopLeft) + (pSrc[3] * m.TopMid) + (pSrc[6] * m.TopRight) + 
							(pSrc[0 + stride] * m.MidLeft) + (pSrc[3 + stride] * m.Pixel) +	(pSrc[6 + stride] * m.MidRight) +
							(pSrc[0 + stride2] * m.BottomLeft) + (pSrc[3 + stride2] * m.BottomMid) + (pSrc[6 + stride2] * m.BottomRight)) / m.Factor) + m.Offset);
				
						if (nPixel < 0) nPixel = 0;
						if (nPixel > 255) nPixel = 255;

						p[3 + stride] = (byte)nPixel;

						p += 3;
						pSrc += 3;
					}
					// Both locks use the same size and format, so the same offset moves both
					// pointers to the next row.
					p += nOffset;
					pSrc += nOffset;
				}
			}

			b.UnlockBits(bmData);
			bSrc.UnlockBits(bmSrc);
			bSrc.Dispose();

		}

		/// <summary>
		/// With every weight 1, a flat area keeps its value. For example, nWeight 1 gives a factor
		/// of 9, so nine pixels of 90 give 810 / 9 = 90.
		/// </summary>
		public static void Smooth(Bitmap b, int nWeight)
		{
			var m = new ConvMatrix();
			m.SetAll(1);
			m.Pixel = nWeight;
			m.Factor = nWeight + 8;

			Conv3X3(b, m);
		}

		/// <summary>
		/// The weights sum to nWeight - 8, which is the factor, so flat areas are unchanged. For
		/// example, nWeight 11 on 100s gives (1100 - 800) / 3 = 100. An nWeight of 8 gives factor
		/// 0, so Conv3X3 returns without changing the image.
		/// </summary>
		public static void Sharpen(Bitmap b, int nWeight)
		{
			var m = new ConvMatrix();
			m.SetAll(0);
			m.Pixel = nWeight;
			m.TopMid = m.MidLeft = m.MidRight = m.BottomMid = -2;
			m.Factor = nWeight - 8;

			Conv3X3(b, m);
		}


	}

	/// <summary>
	/// With the defaults (Pixel 1, Factor 1, Offset 0), a convolution leaves the image unchanged.
	/// </summary>
	public class ConvMatrix
	{
		public int TopLeft = 0, TopMid = 0, TopRight = 0;
		public int MidLeft = 0, Pixel = 1, MidRight = 0;
		public int BottomLeft = 0, BottomMid = 0, BottomRight = 0;
		public int Factor = 1;
		public int Offset = 0;
		public void SetAll(int nVal)
		{
			TopLeft = TopMid = TopRight = MidLeft = Pixel = MidRight = BottomLeft = BottomMid = BottomRight = nVal;
		}
	}
}
