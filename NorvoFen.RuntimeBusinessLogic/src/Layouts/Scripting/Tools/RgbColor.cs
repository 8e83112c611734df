/*
 * Holds a color as three channel values plus alpha, with HTML4 color names for formatting.
 * Constructors accept doubles or Numbers, which go through MathTools.Normalize against 255 and
 * 1.0. They also accept a channel array stored as given, or a packed 0xRRGGBB integer. Hex repacks
 * the rounded channels. ToString returns the HTML4 name when alpha is at least 1 and Hex matches a
 * name, and otherwise returns ColorTools.ToHtmlColor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools
{
   [DebuggerDisplay("R={R}, G={G}, B={B}, A={Alpha}")]
   public class RgbColor
   {
      #region Statics
      public static readonly RgbColor Transparent;
      #endregion

      #region CSS HTML4 colors
      /// <summary>
      /// This reverse map is keyed by packed value, so ToString can look up a name from Hex.
      /// </summary>
      internal static readonly Dictionary<uint, string> Html4ColorsReverse;

      internal static readonly Dictionary<string, uint> Html4Colors =
          new Dictionary<string, uint>{ { "black", 0x000000 }, { "silver", 0xC0C0C0 }, { "gray", 0x808080 }, { "white", 0xFFFFFF }, { "maroon", 0x800000 },
                                        { "red", 0xFF0000 }, { "purple", 0x800080 }, { "fuchsia", 0xFF00FF }, { "green", 0x008000 }, { "lime", 0x00FF00 },
                                        { "olive", 0x808000 }, { "yellow", 0xFFFF00 }, { "navy", 0x000080 }, { "blue", 0x0000FF }, { "teal", 0x008080 },
                                        { "aqua", 0x00FFFF }, { "transparent", 0xFFFFFFFF } };
      #endregion

      #region Attributes
      public readonly double Alpha;
      public readonly double[] Rgb;
      #endregion

      #region Constructors
      static RgbColor()
      {
         Transparent = new RgbColor(255.0, 255.0, 255.0, 255.0);
         Html4ColorsReverse = new Dictionary<uint, string>();
         // Add throws on a duplicate key, so every value in Html4Colors has to be distinct.
         foreach (var pair in Html4Colors)
         {
            Html4ColorsReverse.Add(pair.Value, pair.Key);
         }
      }

      #region Double

      public RgbColor(double[] rgb, double alpha = 1.0)
      {
         // The array is stored by reference, so the R, G and B setters write into the caller's
         // array.
         Rgb = rgb;
         Alpha = alpha;
      }

      public RgbColor(double red, double green, double blue, double alpha = 1.0)
      {
         Rgb = new[] { MathTools.Normalize(red, 255), MathTools.Normalize(green, 255), MathTools.Normalize(blue, 255) };
         Alpha = MathTools.Normalize(alpha, 1.0);
      }

      #endregion

      #region Number

      public RgbColor(Number r, Number g, Number b, Number alpha)
      {
         Rgb = new[] { MathTools.Normalize(r, 255), MathTools.Normalize(g, 255), MathTools.Normalize(b, 255) };
         Alpha = MathTools.Normalize(alpha, 1.0);
      }

      #endregion

      public RgbColor(uint color)
      {
         Rgb = new double[3];
         // For example, 0x336699 gives B=153, G=102 and R=51, with alpha 1.
         B = color & 0xff;
         color >>= 8;
         G = color & 0xff;
         color >>= 8;
         R = color & 0xff;
         Alpha = 1;
      }

      #endregion

      #region Methods

      /// <summary>
      /// Each channel is rounded half away from zero before packing, so R=127.5 becomes 128 and
      /// contributes 0x800000.
      /// </summary>
      public uint Hex => (uint)(Math.Round(R, MidpointRounding.AwayFromZero) * 0x10000) + (uint)(Math.Round(G, MidpointRounding.AwayFromZero) * 0x100) + (uint)Math.Round(B, MidpointRounding.AwayFromZero);

      #region Getter & Setter

      public double R { get { return Rgb[0]; } set { Rgb[0] = value; } }

      public double G { get { return Rgb[1]; } set { Rgb[1] = value; } }

      public double B { get { return Rgb[2]; } set { Rgb[2] = value; } }
      #endregion

      #region Methods

      public override string ToString()
      {
         var color = Hex;

         // Only opaque colors print as names: 255,255,255 with alpha 1 gives "white", but the same
         // channels with alpha 0.5 go to ColorTools.
         if (Alpha >= 1 && Html4ColorsReverse.TryGetValue(color, out var s))
            return s;

         return ColorTools.ToHtmlColor(this);
      }

      public RgbColor ToColor() => this;
      #endregion
      #endregion
   }
}
