/*
 * Holds one set of settings read by VintageJs.ProcessInput, plus a display name; any zero, false
 * or null setting skips its step.
 */
using System;
using System.Drawing;

namespace NorvoFen.ImageEffects;

public class VintageJsEffect : ICloneable
{
    public string Name { get; set; }

    public string InternalName { get; set; }

    /// <summary>
    /// Falls back to the type name when Name is blank.
    /// </summary>
    public override string ToString()
    {
        return !string.IsNullOrWhiteSpace(Name) ? Name : base.ToString();
    }

    /// <summary>
    /// Copies the curve arrays and the viewfinder image, so the clone's tables and frame can be
    /// changed or disposed independently.
    /// </summary>
    public object Clone()
    {
        return new VintageJsEffect
        {
            Name = Name,
            InternalName = InternalName,
            VignetteDarkenEdges = VignetteDarkenEdges,
            VignetteLightenCenter = VignetteLightenCenter,
            Curves = (VintageJsCurves)Curves?.Clone(),
            Sepia = Sepia,
            Screen = Screen ?? default,
            Desaturate = Desaturate,
            Brightness = Brightness,
            Contrast = Contrast,
            Noise = Noise,
            ViewFinder = (Image)ViewFinder?.Clone()
        };
    }

    public float VignetteDarkenEdges { get; set; }

    public float VignetteLightenCenter { get; set; }

    public VintageJsCurves Curves { get; set; }

    public bool Sepia { get; set; }

    public Color? Screen { get; set; }

    public float Desaturate { get; set; }

    public int Brightness { get; set; }

    public int Contrast { get; set; }

    public int Noise { get; set; }

    public Image ViewFinder { get; set; }

    /// <summary>
    /// The same cached image for every caller, as used by the presets.
    /// </summary>
    public static Image DefaultViewFinder => ResourcesHolder.DefaultViewFinder;
}
