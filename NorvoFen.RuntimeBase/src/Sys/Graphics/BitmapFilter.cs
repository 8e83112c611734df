/*
 * Applies 3x3 convolution filters to a bitmap in place. Smooth and Sharpen each fill a ConvMatrix
 * with weights, a divisor and an offset and pass it to the private Conv3X3. Conv3X3 reads
 * neighbours from a clone and writes results into the original through locked 24-bit pixel
 * buffers. Border pixels keep their values.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Versioning;

namespace NorvoFen.RuntimeBase.Sys.Graphics
{
    public static class BitmapFilter
    {
        /// <summary>
        /// Per channel, the weighted sum is divided by Factor with integer division, shifted by
        /// Offset and clamped to 0–255. A Factor of 0 leaves the bitmap unchanged instead of
        /// dividing by zero.
        /// </summary>
        private static unsafe void Conv3X3(Bitmap b, ConvMatrix m)
        {
            if (0 == m.Factor)
            {
                return;
            }

            // Reading from the unchanged copy keeps pixels already written in this pass out of
            // later neighbour sums.
            var bSrc = (Bitmap)b.Clone();

            // Format24bppRgb gives three bytes per pixel in blue, green, red order, so offsets 0,
            // 1 and 2 within a pixel are blue, green and red.
            BitmapData bmData = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData bmSrc = bSrc.LockBits(new Rectangle(0, 0, bSrc.Width, bSrc.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // This stride also steps the source pointer, which relies on both bitmaps being locked
            // at the same size and format.
            int stride = bmData.Stride;
            int stride2 = stride * 2;
            System.IntPtr Scan0 = bmData.Scan0;
            System.IntPtr SrcScan0 = bmSrc.Scan0;

            unsafe
            {
                byte* p = (byte*)(void*)Scan0;
                byte* pSrc = (byte*)(void*)SrcScan0;

                // pSrc points at the top-left of the 3x3 window, and the result goes to its
                // centre, one row down and one pixel right. Only the interior pixels are visited,
                // and for a bitmap under 3 pixels wide or high the loops do not run.
                int nOffset = stride - (b.Width - 2) * 3;
                int nWidth = b.Width - 2;
                int nHeight = b.Height - 2;

                int nPixel;

                for (int y = 0; y < nHeight; ++y)
                {
                    for (int x = 0; x < nWidth; ++x)
                    {
                        nPixel = ((((pSrc[2] * m.TopLeft) +
                            (pSrc[5] * m.TopMid) +
                            (pSrc[8] * m.TopRight) +
                            (pSrc[2 + stride] * m.MidLeft) +
                            (pSrc[5 + stride] * m.Pixel) +
                            (pSrc[8 + stride] * m.MidRight) +
                            (pSrc[2 + stride2] * m.BottomLeft) +
                            (pSrc[5 + stride2] * m.BottomMid) +
                            (pSrc[8 + stride2] * m.BottomRight)) / m.Factor) + m.Offset);

                        if (nPixel < 0) nPixel = 0;
                        if (nPixel > 255) nPixel = 255;

                        // Offset 5 + stride is the red byte of the window's centre pixel.
                        p[5 + stride] = (byte)nPixel;

                        nPixel = ((((pSrc[1] * m.TopLeft) +
                            (pSrc[4] * m.TopMid) +
                            (pSrc[7] * m.TopRight) +
                            (pSrc[1 + stride] * m.MidLeft) +
                            (pSrc[4 + stride] * m.Pixel) +
                            (pSrc[7 + stride] * m.MidRight) +
                            (pSrc[1 + stride2] * m.BottomLeft) +
                            (pSrc[4 + stride2] * m.BottomMid) +
                            (pSrc[7 + stride2] * m.BottomRight)) / m.Factor) + m.Offset);

                        if (nPixel < 0) nPixel = 0;
                        if (nPixel > 255) nPixel = 255;

                        p[4 + stride] = (byte)nPixel;

                        nPixel = ((((pSrc[0] * m.TopLeft) +
                                    (pSrc[3] * m.TopMid) +
                                    (pSrc[6] * m.TopRight) +
                                    (pSrc[0 + stride] * m.MidLeft) +
                                    (pSrc[3 + stride] * m.Pixel) +
                                    (pSrc[6 + stride] * m.MidRight) +
                                    (pSrc[0 + stride2] * m.BottomLeft) +
                                    (pSrc[3 + stride2] * m.BottomMid) +
                                    (pSrc[6 + stride2] * m.BottomRight)) / m.Factor) + m.Offset);

                        if (nPixel < 0)
                        {
                            nPixel = 0;
                        }

                        if (nPixel > 255)
                        {
                            nPixel = 255;
                        }

                        p[3 + stride] = (byte)nPixel;

                        p += 3;
                        pSrc += 3;
                    }
                    // nOffset equals 6 plus the row padding, which skips the two unvisited pixels
                    // at the row end. Example: width 10 and stride 32 give 32 − 24 = 8.
                    p += nOffset;
                    pSrc += nOffset;
                }
            }

            b.UnlockBits(bmData);
            bSrc.UnlockBits(bmSrc);
            bSrc.Dispose();
        }

        /// <summary>
        /// Factor equals the sum of the weights, so the result is a weighted mean. nWeight 1 gives
        /// Factor 9, the plain 3x3 average, while nWeight −8 gives Factor 0 and does nothing.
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
        /// The weights sum to nWeight − 8, which is also Factor, so a flat area keeps its value.
        /// Example: nWeight 11 gives Factor 3, and a uniform v yields (11v − 8v) / 3 = v. nWeight 8
        /// does nothing.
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
    /// Starts as the identity kernel: only the centre weighs 1, Factor is 1 and Offset is 0.
    /// </summary>
    public class ConvMatrix
    {
        public int TopLeft = 0;
        public int TopMid = 0;
        public int TopRight = 0;

        public int MidLeft = 0;
        public int Pixel = 1;
        public int MidRight = 0;

        public int BottomLeft = 0;
        public int BottomMid = 0;
        public int BottomRight = 0;

        public int Factor = 1;
        public int Offset = 0;

        /// <summary>
        /// Sets all nine weights, the centre included, but leaves Factor and Offset untouched.
        /// </summary>
        public void SetAll(int nVal)
        {
            TopLeft = TopMid = TopRight = MidLeft = Pixel = MidRight = BottomLeft = BottomMid = BottomRight = nVal;
        }
    }
}
