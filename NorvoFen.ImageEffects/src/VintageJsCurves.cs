/*
 * Per-channel lookup tables that VintageJs indexes by channel value; Clone copies each array and
 * keeps null ones null.
 */
using System;

namespace NorvoFen.ImageEffects;

public class VintageJsCurves : ICloneable
{
    public double[] R { get; set; }

    public double[] G { get; set; }

    public double[] B { get; set; }

    public object Clone()
    {
        return new VintageJsCurves
        {
            R = (double[])R?.Clone(),
            G = (double[])G?.Clone(),
            B = (double[])B?.Clone()
        };
    }

    /// <summary>
    /// Three zeroed 256-entry tables, ready for a preset to fill.
    /// </summary>
    public static VintageJsCurves CreateEmpty() => new VintageJsCurves
    {
        R = new double[256],
        G = new double[256],
        B = new double[256],
    };
}
