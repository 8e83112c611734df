/*
 * Renders a vintage look onto a copy of an image, using the settings in a VintageJsEffect.
 * Calculate clones the source, opens a Graphics on the copy and passes both to ProcessInput.
 * ProcessInput paints the vignettes first, then runs a per-pixel pass for curves, contrast,
 * brightness, screen colour and noise. When no viewfinder is set, sepia and desaturation run in
 * that same pass. With a viewfinder, the frame is blended in first and a second pass applies them,
 * so the frame is toned as well.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using NorvoFen.BaseImaging;
using NorvoFen.ImageEffects.Helper;
using NorvoFen.ImageEffects.ImageBlending;

namespace NorvoFen.ImageEffects;

public sealed class VintageJs
{
    /// <summary>
    /// Works on a clone, so the caller's image stays untouched, and the returned image belongs to
    /// the output. The Graphics is disposed only after every drawing and pixel step has finished.
    /// </summary>
    public VintageJsOutput Calculate(VintageJsInput input, bool useEmbeddedColorManagement)
    {
        var output = new VintageJsOutput();
        Image image = ImageHelper.CheckMake32BppArgb((Image)input.Image?.Clone());
        using (var g = Graphics.FromImage(image))
        {
            ProcessInput(g, image, image.Size, input.Effect, useEmbeddedColorManagement);
        }

        output.Image = image;
        return output;
    }

    private static void ProcessInput(Graphics ctx, Image image, Size size, VintageJsEffect input, bool useEmbeddedColorManagement)
    {
        var vignetteEffectVisible = input.VignetteDarkenEdges > 0 || input.VignetteLightenCenter > 0;
        // Half the image diagonal, so the vignette circle passes through the corners: 800×600
        // gives sqrt(400²+300²) = 500, a 1000-pixel circle centred on the image.
        var outerRadius = vignetteEffectVisible
            ? Math.Sqrt(Math.Pow(size.Width / 2f, 2) + Math.Pow(size.Height / 2f, 2))
            : 0;

        // * Render vignette
        if (input.VignetteDarkenEdges > 0)
        {
            DoVignetteDarkenEdges(ctx, size, input.VignetteDarkenEdges, outerRadius);
        }

        if (input.VignetteLightenCenter > 0)
        {
            DoVignetteLightenCenter(image, size, input.VignetteLightenCenter, outerRadius);
        }


        // The factor is 1 at 0, above 1 for positive contrast and below 1 for negative. Contrast
        // 50 gives 259·305 / (255·209) ≈ 1.48.
        var contrastFactor = input.Contrast == 0
            ? 0
            : (259.0f * (input.Contrast + 255)) / (255 * (259 - input.Contrast));
        // One generator, seeded from the clock, serves all pixels of this call.
        var rnd = new Random((int)DateTime.Now.Ticks);

        ImageBlender.ProcessPixels(image, Processing);

        // Channels are held as doubles so intermediate steps may leave 0..255, and they are
        // clamped once at the end. Curves must come first because DoCurves indexes its tables with
        // the channel value, which is still a whole 0..255 number here.
        void Processing(ref byte r, ref byte g, ref byte b, ref byte a)
        {
            double tr = r, tg = g, tb = b, ta = a;
            if (input.Curves != null)
            {
                DoCurves(ref tr, ref tg, ref tb, input.Curves);
            }

            if (input.Contrast != 0)
            {
                DoContast(ref tr, ref tg, ref tb, contrastFactor);
            }

            if (input.Brightness != 0)
            {
                DoBrightness(ref tr, ref tg, ref tb, input.Brightness);
            }

            if (input.Screen.HasValue)
            {
                DoScreenLayer(ref tr, ref tg, ref tb, input.Screen.Value);
            }

            if (input.Noise != 0)
            {
                DoNoise(ref tr, ref tg, ref tb, input.Noise, rnd);
            }

            // With a viewfinder, sepia and desaturation wait for ProcessingAfterBlend so they also
            // tint the blended frame.
            if (input.ViewFinder == null)
            {
                if (input.Sepia)
                {
                    DoSepia(ref tr, ref tg, ref tb);
                }

                if (input.Desaturate > 0)
                {
                    DoDesaturate(ref tr, ref tg, ref tb, input.Desaturate);
                }
            }

            // Clamp, then the byte cast drops the fraction: 267.7 becomes 255, 120.7 becomes 120,
            // -3 becomes 0.
            r = (byte)Math.Max(Math.Min(tr, 255), 0);
            g = (byte)Math.Max(Math.Min(tg, 255), 0);
            b = (byte)Math.Max(Math.Min(tb, 255), 0);
            a = (byte)Math.Max(Math.Min(ta, 255), 0);
        }

        void ProcessingAfterBlend(ref byte r, ref byte g, ref byte b, ref byte a)
        {
            double tr = r, tg = g, tb = b, ta = a;
            if (input.Sepia)
            {
                DoSepia(ref tr, ref tg, ref tb);
            }

            if (input.Desaturate > 0)
            {
                DoDesaturate(ref tr, ref tg, ref tb, input.Desaturate);
            }

            r = (byte)Math.Max(Math.Min(tr, 255), 0);
            g = (byte)Math.Max(Math.Min(tg, 255), 0);
            b = (byte)Math.Max(Math.Min(tb, 255), 0);
            a = (byte)Math.Max(Math.Min(ta, 255), 0);
        }

        if (input.ViewFinder != null)
        {
            ApplyViewFinder(image, useEmbeddedColorManagement, input.ViewFinder);

            // sepia \ desaturate
            if (input.Sepia || input.Desaturate > 0)
            {
                ImageBlender.ProcessPixels(image, ProcessingAfterBlend);
            }
        }
    }

    /// <summary>
    /// Scales the viewfinder only when its size differs from the image, blends it in, and disposes
    /// only a scaled copy it made itself, so the caller's viewfinder, such as the shared default,
    /// stays usable.
    /// </summary>
    private static void ApplyViewFinder(Image image, bool useEmbeddedColorManagement, Image viewFinder)
    {
        Image scaledViewFinder;
        if (viewFinder.Width != image.Width
            || viewFinder.Height != image.Height)
        {
            scaledViewFinder = new ZetaImagingScaler()
                .ScaleImage(viewFinder, image.Width, image.Height, ZetaImagingFuncUsageInformation.Default, useEmbeddedColorManagement);
        }
        else
        {
            scaledViewFinder = viewFinder;
        }
            
        var imgBlender = new ImageBlender();
        imgBlender.BlendImages(image, scaledViewFinder, BlendOperation.BlendZetaViewFinder);
        if (!ReferenceEquals(scaledViewFinder, viewFinder))
        {
            scaledViewFinder.Dispose();
        }
    }

    /// <summary>
    /// Scales each channel's distance from mid-grey 128: with factor 1.48, 200 becomes 234.6 and 50
    /// becomes 12.6.
    /// </summary>
    private static void DoContast(ref double tr, ref double tg, ref double tb, double contrastFactor)
    {
        tr = (contrastFactor * (tr - 128)) + 128;
        tg = (contrastFactor * (tg - 128)) + 128;
        tb = (contrastFactor * (tb - 128)) + 128;
    }

    private static void DoBrightness(ref double tr, ref double tg, ref double tb, int brightness)
    {
        tr = tr + brightness;
        tg = tg + brightness;
        tb = tb + brightness;
    }

    /// <summary>
    /// The index is the channel's integer value, so each table needs entries for 0 through 255.
    /// </summary>
    private static void DoCurves(ref double tr, ref double tg, ref double tb, VintageJsCurves curves)
    {
        tr = curves.R[(int)tr];
        tg = curves.G[(int)tg];
        tb = curves.B[(int)tb];
    }

    /// <summary>
    /// Original values are copied first so the later rows don't read already-changed channels; sums
    /// above 255 are left to the final clamp.
    /// </summary>
    private static void DoSepia(ref double tr, ref double tg, ref double tb)
    {
        double r = tr, g = tg, b = tb;

        tr = (r * .393f) + (g * .769f) + (b * .189f);
        tg = (r * .349f) + (g * .686f) + (b * .168f);
        tb = (r * .272f) + (g * .534f) + (b * .131f);
    }

    /// <summary>
    /// Adds one offset, the same for all three channels, from noise/2 up to but excluding noise:
    /// noise 20 adds 10 to 19.
    /// </summary>
    private static void DoNoise(ref double tr, ref double tg, ref double tb, int noise, Random rnd)
    {
        var noiseValue = rnd.Next(noise / 2, noise);
        tr = tr + noiseValue;
        tg = tg + noiseValue;
        tb = tb + noiseValue;
    }

    /// <summary>
    /// Screen blend with the colour multiplied by its alpha: A 51 (0.2), R 200 and channel 100 give
    /// 255 - 155·(255-40)/255 ≈ 124.3. It only lightens, and alpha 0 leaves the channel as it was.
    /// </summary>
    private static void DoScreenLayer(ref double tr, ref double tg, ref double tb, Color rgba)
    {
        // https://en.wikipedia.org/wiki/Blend_modes
        var alphaScreen = rgba.A / 255.0f;
        tr = 255 - ((255 - tr) * (255 - (rgba.R * alphaScreen)) / 255);
        tg = 255 - ((255 - tg) * (255 - (rgba.G * alphaScreen)) / 255);
        tb = 255 - ((255 - tb) * (255 - (rgba.B * alphaScreen)) / 255);
    }

    private static void DoDesaturate(ref double tr, ref double tg, ref double tb, double desaturate)
    {
        var corr = (tr + tg + tb) / 3.0;

        tr = tr + ((corr - tr) * desaturate);
        tg = tg + ((corr - tg) * desaturate);
        tb = tb + ((corr - tb) * desaturate);
    }

    /// <summary>
    /// Paints a black radial gradient straight onto the image, with alpha vintage·255 at the
    /// circle's edge, clear from halfway in to the centre. 0.7f yields alpha 178; Color.FromArgb
    /// throws for alpha above 255, so vintage must stay at or below 1.
    /// </summary>
    private static void DoVignetteDarkenEdges(Graphics ctx, SizeF size, double vintage, double outerRadius)
    {
        // SourceOver makes the translucent gradient darken existing pixels instead of replacing
        // them.
        ctx.CompositingMode = CompositingMode.SourceOver;

        using var path = new GraphicsPath();
        var rect = new RectangleF((float)(size.Width / 2f - outerRadius),
            (float)(size.Height / 2f - outerRadius),
            (float)(2 * outerRadius),
            (float)(2 * outerRadius));
        path.AddEllipse(rect);

        using var pth = new PathGradientBrush(path)
        {
            CenterPoint = new PointF(size.Width / 2f, size.Height / 2f),
            CenterColor = Color.FromArgb(0, 0, 0, 0),
            SurroundColors = new[] { Color.FromArgb((int)(vintage * 255), 0, 0, 0), Color.FromArgb(0, 0, 0, 0), Color.FromArgb(0, 0, 0, 0) },
        };

        // Blend positions run from the path boundary (0) to the centre (1), so the colours are
        // listed edge first.
        var blend = new ColorBlend(3)
        {
            Colors = pth.SurroundColors,
            Positions = new[] { 0, 0.5f, 1 }
        };

        pth.InterpolationColors = blend;
        pth.FocusScales = new PointF(0, 0);
        ctx.FillRectangle(pth, rect);
    }

    /// <summary>
    /// Draws the lighten gradient on a separate transparent bitmap the size of the image: white
    /// with alpha lighten·255 at the centre, clear from halfway out. It then blends that bitmap
    /// onto the image with BlendZetaLighten. For example, 0.1f gives a centre alpha of 25.
    /// </summary>
    private static void DoVignetteLightenCenter(Image image, SizeF size, double lighten, double outerRadius)
    {
        using var dummyImage = new Bitmap((int)size.Width, (int)size.Height, PixelFormat.Format32bppArgb);
        using var dummyImageContext = Graphics.FromImage(dummyImage);
        
        using var path = new GraphicsPath();
        var rect = new RectangleF((float)(size.Width / 2f - outerRadius),
            (float)(size.Height / 2f - outerRadius),
            (float)(2D * outerRadius),
            (float)(2D * outerRadius));
        path.AddEllipse(rect);

        using var pth = new PathGradientBrush(path)
        {
            CenterPoint = new PointF(size.Width / 2f, size.Height / 2f),
            CenterColor = Color.FromArgb((int)(lighten * 255), 255, 255, 255),
            SurroundColors = new[] { Color.FromArgb(0, 0, 0, 0), Color.FromArgb(0, 255, 255, 255), Color.FromArgb((int)(lighten * 255), 255, 255, 255) }
        };
        // Blend positions run from the path boundary (0) to the centre (1), so the colours are
        // listed edge first.
        var blend = new ColorBlend(3)
        {
            Colors = pth.SurroundColors,
            Positions = new[] { 0, 0.5f, 1 }
        };

        pth.InterpolationColors = blend;
        pth.FocusScales = new PointF(0, 0);
        pth.Transform = new Matrix();
        dummyImageContext.FillRectangle(pth, rect);

        var imgBl = new ImageBlender();
        imgBl.BlendImages(image, dummyImage, BlendOperation.BlendZetaLighten);
    }
}
