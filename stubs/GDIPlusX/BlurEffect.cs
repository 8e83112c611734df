// Stand-in for GDIPlusX's BlurEffect (GDI+ 1.1 blur): a Gaussian-like blur in managed code.
using System;

namespace GDIPlusX.GDIPlus11.Effects
{
    public class BlurEffect : Effect
    {
        /// <summary>
        /// radius in pixels (0..255); expandEdge is kept for callers, the image size never changes
        /// here.
        /// </summary>
        public BlurEffect(float radius, bool expandEdge)
        {
            Radius = radius;
            ExpandEdge = expandEdge;
        }

        public float Radius { get; set; }

        public bool ExpandEdge { get; set; }

        internal override void Apply(byte[] pixels, int width, int height)
        {
            if (Radius <= 0)
            {
                return;
            }

            Array.Copy(Blur(pixels, width, height, Radius), pixels, pixels.Length);
        }
    }
}
