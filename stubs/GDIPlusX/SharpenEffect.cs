// Stand-in for GDIPlusX's SharpenEffect (GDI+ 1.1 sharpen): an unsharp mask in managed code.
using System;

namespace GDIPlusX.GDIPlus11.Effects
{
    public class SharpenEffect : Effect
    {
        /// <summary>
        /// radius in pixels (0..255), amount in percent (0..100).
        /// </summary>
        public SharpenEffect(float radius, float amount)
        {
            Radius = radius;
            Amount = amount;
        }

        public float Radius { get; set; }

        public float Amount { get; set; }

        /// <summary>
        /// Adds amount% of the difference to the blurred image to each colour channel; alpha stays.
        /// </summary>
        internal override void Apply(byte[] pixels, int width, int height)
        {
            if (Radius <= 0 || Amount <= 0)
            {
                return;
            }

            var blurred = Blur(pixels, width, height, Radius);
            var factor = Amount / 100f;
            for (var i = 0; i < pixels.Length; i++)
            {
                if (i % 4 == 3)
                {
                    continue;
                }

                var value = pixels[i] + (pixels[i] - blurred[i]) * factor;
                pixels[i] = (byte)Math.Max(Math.Min(value, 255), 0);
            }
        }
    }
}
