// The project's own HSL colour of the layout script functions (hue, saturation and lightness each 0–1, alpha passed through).
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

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
        get => _hue;
        set => _hue = value - System.Math.Floor(value);
    }

    public double Saturation
    {
        get => _saturation;
        set => _saturation = MathTools.Normalize(value);
    }

    public double Lightness
    {
        get => _lightness;
        set => _lightness = MathTools.Normalize(value);
    }

    public double Alpha { get; set; }

    public static HslColor FromRgbColor(RgbColor rgbColor) => ColorConverting.RgbToHsl(rgbColor);

    public RgbColor ToRgbColor() => ColorConverting.HslToRgb(this);

    public Number GetHueInDegrees() => new(Hue * 360, UnitType.Deg);

    public Number GetSaturation() => new(Saturation * 100, UnitType.Percentage);

    public Number GetLightness() => new(Lightness * 100, UnitType.Percentage);

    public override string ToString() => ColorTools.ToHtmlColor(ToRgbColor());
}
