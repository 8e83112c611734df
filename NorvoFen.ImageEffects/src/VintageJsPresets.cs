/*
 * Supplies the built-in effects, each built on its first read and cached in a static field, so
 * every later read returns the same mutable instance. None sets only names. The others combine a
 * screen colour, vignettes, a viewfinder or sepia with per-channel curve tables. Zeta01 uses fixed
 * tables. BasicVintage, Sepia, Greenish and Reddish compute theirs by looping over all 256 entries
 * of an empty VintageJsCurves.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorvoFen.ImageEffects.Helper;

namespace NorvoFen.ImageEffects;

public static class VintageJsPresets
{
    // ReSharper disable once InconsistentNaming
    [AllowNull]
    [MaybeNull]
    private static VintageJsEffect p0; // none
    
    /// <summary>
    /// Each cache field stays null until its property's first read builds the preset.
    /// </summary>
    [AllowNull]
    [MaybeNull]
    private static VintageJsEffect p1; // zeta 01
    
    [AllowNull]
    [MaybeNull]
    private static VintageJsEffect p2; // basic vintage
    
    [AllowNull]
    [MaybeNull]
    private static VintageJsEffect p3; // sepia

    [AllowNull]
    [MaybeNull]
    private static VintageJsEffect p4; // greenish

    [AllowNull]
    [MaybeNull]
    private static VintageJsEffect p5; // reddish

    /// <summary>
    /// A new array on each read, but its elements are the cached presets, so editing one through it
    /// changes it for every caller.
    /// </summary>
    public static VintageJsEffect[] All => new[]
        { None, Zeta01, BasicVintage, Sepia, Greenish, Reddish, };

    /// <summary>
    /// Every adjustment keeps its default, so VintageJs runs no curve, contrast, brightness,
    /// screen, noise, vignette, sepia or desaturation step for it.
    /// </summary>
    public static VintageJsEffect None
    {
        get
        {
            p0 ??= new VintageJsEffect
            {
                Name = Resources.PresetNone,
                InternalName = "none",
            };
            return p0;
        }
    }

    /// <summary>
    /// The only preset with hard-coded tables, indexed directly by the channel value. It uses the
    /// shared default viewfinder, so ProcessInput blends that frame in after the first pixel pass.
    /// </summary>
    public static VintageJsEffect Zeta01
    {
        get
        {
            p1 ??= new VintageJsEffect
            {
                Name = Resources.PresetZeta01,
                InternalName = "zeta01",
                ViewFinder = VintageJsEffect.DefaultViewFinder,
                Screen = ColorHelper.MakeRgba(227, 12, 169, 0.15f),
                Curves = new VintageJsCurves
                {
                    R = new double[]
                    {
                        0, 0, 0, 1, 1, 2, 3, 3, 3, 4, 4, 4, 5, 5, 5, 6, 6, 7, 7, 7, 7, 8, 8, 8, 9, 9, 9, 9, 10, 10, 10, 10, 11, 11, 12, 12, 12, 12, 13, 13, 13, 14, 14, 15, 15, 16, 16, 17, 17, 17, 18, 19, 19, 20, 21, 22, 22, 23, 24, 25, 26, 27, 28, 29,
                        30, 31, 32, 33, 34, 35, 36, 37, 39, 40, 41, 42, 44, 45, 47, 48, 49, 52, 54, 55, 57, 59, 60, 62, 65, 67, 69, 70, 72, 74, 77, 79, 81, 83, 86, 88, 90, 92, 94, 97, 99, 101, 103, 107, 109, 111, 112, 116, 118, 120, 124, 126, 127,
                        129, 133, 135, 136, 140, 142, 143, 145, 149, 150, 152, 155, 157, 159, 162, 163, 165, 167, 170, 171, 173, 176, 177, 178, 180, 183, 184, 185, 188, 189, 190, 192, 194, 195, 196, 198, 200, 201, 202, 203, 204, 206, 207, 208,
                        209, 211, 212, 213, 214, 215, 216, 218, 219, 219, 220, 221, 222, 223, 224, 225, 226, 227, 227, 228, 229, 229, 230, 231, 232, 232, 233, 234, 234, 235, 236, 236, 237, 238, 238, 239, 239, 240, 241, 241, 242, 242, 243, 244,
                        244, 245, 245, 245, 246, 247, 247, 248, 248, 249, 249, 249, 250, 251, 251, 252, 252, 252, 253, 254, 254, 254, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255,
                        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255
                    },
                    G = new double[]
                    {
                        0, 0, 1, 2, 2, 3, 5, 5, 6, 7, 8, 8, 10, 11, 11, 12, 13, 15, 15, 16, 17, 18, 18, 19, 21, 22, 22, 23, 24, 26, 26, 27, 28, 29, 31, 31, 32, 33, 34, 35, 35, 37, 38, 39, 40, 41, 43, 44, 44, 45, 46, 47, 48, 50, 51, 52, 53, 54, 56, 57,
                        58, 59, 60, 61, 63, 64, 65, 66, 67, 68, 69, 71, 72, 73, 74, 75, 76, 77, 79, 80, 81, 83, 84, 85, 86, 88, 89, 90, 92, 93, 94, 95, 96, 97, 100, 101, 102, 103, 105, 106, 107, 108, 109, 111, 113, 114, 115, 117, 118, 119, 120, 122,
                        123, 124, 126, 127, 128, 129, 131, 132, 133, 135, 136, 137, 138, 140, 141, 142, 144, 145, 146, 148, 149, 150, 151, 153, 154, 155, 157, 158, 159, 160, 162, 163, 164, 166, 167, 168, 169, 171, 172, 173, 174, 175, 176, 177, 178, 179,
                        181, 182, 183, 184, 186, 186, 187, 188, 189, 190, 192, 193, 194, 195, 195, 196, 197, 199, 200, 201, 202, 202, 203, 204, 205, 206, 207, 208, 208, 209, 210, 211, 212, 213, 214, 214, 215, 216, 217, 218, 219, 219, 220, 221, 222, 223,
                        223, 224, 225, 226, 226, 227, 228, 228, 229, 230, 231, 232, 232, 232, 233, 234, 235, 235, 236, 236, 237, 238, 238, 239, 239, 240, 240, 241, 242, 242, 242, 243, 244, 245, 245, 246, 246, 247, 247, 248, 249, 249, 249, 250, 251, 251,
                        252, 252, 252, 253, 254, 255
                    },
                    B = new double[]
                    {
                        53, 53, 53, 54, 54, 54, 55, 55, 55, 56, 57, 57, 57, 58, 58, 58, 59, 59, 59, 60, 61, 61, 61, 62, 62, 63, 63, 63, 64, 65, 65, 65, 66, 66, 67, 67, 67, 68, 69, 69, 69, 70, 70, 71, 71, 72, 73, 73, 73, 74, 74, 75, 75, 76, 77, 77, 78, 78, 79, 79, 80, 81, 81, 82, 82, 83, 83, 84, 85, 85, 86, 86, 87, 87, 88, 89, 89, 90, 90, 91, 91, 93, 93, 94,
                        94, 95, 95, 96, 97, 98, 98, 99, 99, 100, 101, 102, 102, 103, 104, 105, 105, 106, 106, 107, 108, 109, 109, 110, 111, 111, 112, 113, 114, 114, 115, 116, 117, 117, 118, 119, 119, 121, 121, 122, 122, 123, 124, 125, 126, 126, 127, 128, 129, 129, 130, 131, 132, 132, 133, 134, 134, 135, 136, 137, 137, 138, 139, 140, 140, 141, 142, 142, 143, 144, 145, 145, 146, 146, 148, 148,
                        149, 149, 150, 151, 152, 152, 153, 153, 154, 155, 156, 156, 157, 157, 158, 159, 160, 160, 161, 161, 162, 162, 163, 164, 164, 165, 165, 166, 166, 167, 168, 168, 169, 169, 170, 170, 171, 172, 172, 173, 173, 174, 174, 175, 176, 176, 177, 177, 177, 178, 178, 179, 180, 180, 181, 181, 181, 182, 182, 183, 184, 184, 184, 185, 185, 186, 186, 186, 187, 188, 188, 188, 189, 189, 189, 190, 190, 191, 191, 192, 192, 193, 193, 193, 194, 194, 194, 195, 196, 196, 196, 197, 197, 197, 198, 199
                    }
                }
            };
            return p1;
        }
    }

    public static VintageJsEffect BasicVintage
    {
        get
        {
            // The instance is stored before its tables are filled; the loop below completes them
            // before the getter returns.
            if (p2 == null)
            {
                p2 = new VintageJsEffect
                {
                    Name = Resources.PresetBasicVintage,
                    InternalName = "basicvintage",
                    Screen = ColorHelper.MakeRgba(227, 12, 169, 0.15f),
                    VignetteDarkenEdges = 0.7f,
                    ViewFinder = VintageJsEffect.DefaultViewFinder,
                    Curves = VintageJsCurves.CreateEmpty()
                };
                // All three channels first pass through calR, which bends values by up to 12
                // levels and leaves 0 and 255 in place: calR(64) ≈ 52, calR(191) ≈ 203.
                Func<double, double> calR = x => -12D * Math.Sin(x * 2D * Math.PI / 255D) + x;
                Func<double, double> calB = x => (-0.2D) * Math.Pow((255D * x), 0.5D) * Math.Sin(Math.PI * (-0.0000195D * Math.Pow(x, 2D) + 0.0125 * x)) + x;
                Func<double, double> calG = x => (-0.001045244139166791D) * Math.Pow(x, 2D) + 1.2665372554875318D * x;
                Func<double, double> calBinv = x => .57254902 * x + 53;
                for (var i = 0; i <= 255; i++)
                {
                    // Results are stored unrounded and unclamped; the final clamp in VintageJs
                    // handles any overshoot. At input 0, G gives 0 and B gives calBinv(0) = 53. At
                    // 255, G gives about 255 and B about 0.5725·255 + 53 ≈ 199.
                    p2.Curves.R[i] = calB.Invoke(calR.Invoke(i));
                    p2.Curves.G[i] = calG.Invoke(calR.Invoke(i));
                    p2.Curves.B[i] = calBinv.Invoke(calR.Invoke(i));
                }
            }

            return p2;
        }
    }

    /// <summary>
    /// Curve tables plus the sepia matrix; with no viewfinder, sepia runs in the first pixel pass
    /// right after the curves.
    /// </summary>
    public static VintageJsEffect Sepia
    {
        get
        {
            if (p3 == null)
            {
                p3 = new VintageJsEffect
                {
                    Name = Resources.PresetSepia,
                    InternalName = "sepia",
                    Sepia = true,
                    Curves = VintageJsCurves.CreateEmpty()
                };
                // The same curve as calR in BasicVintage, truncated to an integer: calc(1) =
                // (int)0.70 = 0, calc(64) = 52, calc(191) = 203. Its slope stays between about 0.7
                // and 1.3, so it rises steadily from 0 to 255 and the byte cast never wraps.
                Func<int, int> calc = x => (int)(-12D * Math.Sin(x * 2 * Math.PI / 255D) + x);
                for (var i = 0; i <= 255; i++)
                {
                    // All three channels share one table, so a grey pixel stays grey.
                    p3.Curves.R[i] = (byte)calc.Invoke(i);
                    p3.Curves.G[i] = (byte)calc.Invoke(i);
                    p3.Curves.B[i] = (byte)calc.Invoke(i);
                }
            }
            return p3;
        }
    }

    /// <summary>
    /// Darkens edges with alpha (int)(0.6f·255) = 153 at the vignette circle and lightens the
    /// centre with alpha 25. It also screens yellow over every pixel. Its curves match the Sepia
    /// preset's, but sepia is off and no viewfinder is set.
    /// </summary>
    public static VintageJsEffect Greenish
    {
        get
        {
            if (p4 == null)
            {
                p4 = new VintageJsEffect
                {
                    Name = Resources.PresetGreenish,
                    InternalName = "greenish",
                    VignetteDarkenEdges = 0.6f,
                    VignetteLightenCenter = 0.1f,
                    Screen = ColorHelper.MakeRgba(255, 255, 0, 0.15f),
                    Curves = VintageJsCurves.CreateEmpty()
                };
                Func<int, int> calc = x => (int)(-12D * Math.Sin(x * 2 * Math.PI / 255D) + x);
                for (var i = 0; i <= 255; i++)
                {
                    p4.Curves.R[i] = (byte)calc.Invoke(i);
                    p4.Curves.G[i] = (byte)calc.Invoke(i);
                    p4.Curves.B[i] = (byte)calc.Invoke(i);
                }
            }

            return p4;
        }
    }

    /// <summary>
    /// Identical to Greenish except for its names and the red screen colour.
    /// </summary>
    public static VintageJsEffect Reddish
    {
        get
        {
            if (p5 == null)
            {
                p5 = new VintageJsEffect
                {
                    Name = Resources.PresetReddish,
                    InternalName = "reddish",
                    VignetteDarkenEdges = 0.6f,
                    VignetteLightenCenter = 0.1f,
                    Screen = ColorHelper.MakeRgba(255, 0, 0, 0.15f),
                    Curves = VintageJsCurves.CreateEmpty()
                };
                Func<int, int> calc = x => (int)(-12D * Math.Sin(x * 2 * Math.PI / 255D) + x);
                for (var i = 0; i <= 255; i++)
                {
                    p5.Curves.R[i] = (byte)calc.Invoke(i);
                    p5.Curves.G[i] = (byte)calc.Invoke(i);
                    p5.Curves.B[i] = (byte)calc.Invoke(i);
                }
            }

            return p5;
        }
    }
}
