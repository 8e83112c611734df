// The project's own HSL colour of the layout script functions (hue, saturation and lightness each 0–1, alpha passed through).
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools
{
    public class HslColor
    {
        private double _hue;
        private double _saturation;
        private double _lightness;

        public HslColor(double hue, double saturation, double lightness, double alpha)
        {
            Hue = hue;
            Saturation = saturation;
            Lightness = lightness;
            Alpha = alpha;
        }

        /// <summary>
        /// Each number as its plain value, a percentage divided by 100, degrees by 360.
        /// </summary>
        public HslColor(Number hue, Number saturation, Number lightness, Number alpha)
            : this(hue.ToNumber(), saturation.ToNumber(), lightness.ToNumber(), alpha.ToNumber())
        {
        }

        /// <summary>
        /// Turns around the colour circle: adding 0.5 gives the complement.
        /// </summary>
        public double Hue
        {
            get { return _hue; }
            set { _hue = value - System.Math.Floor(value); }
        }

        public double Saturation
        {
            get { return _saturation; }
            set { _saturation = clamp(value); }
        }

        public double Lightness
        {
            get { return _lightness; }
            set { _lightness = clamp(value); }
        }

        public double Alpha { get; set; }

        public static HslColor FromRgbColor(RgbColor rgbColor)
        {
            return ColorConverting.RgbToHsl(rgbColor);
        }

        public RgbColor ToRgbColor()
        {
            return ColorConverting.HslToRgb(this);
        }

        public Number GetHueInDegrees()
        {
            return new Number(Hue * 360, UnitType.Deg);
        }

        public Number GetSaturation()
        {
            return new Number(Saturation * 100, UnitType.Percentage);
        }

        public Number GetLightness()
        {
            return new Number(Lightness * 100, UnitType.Percentage);
        }

        public override string ToString()
        {
            return ColorTools.ToHtmlColor(this);
        }

        private static double clamp(double value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }
    }
}
