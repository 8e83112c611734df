/*
 * Holds the processed image that VintageJs.Calculate creates and returns.
 */
using System.Drawing;

namespace NorvoFen.ImageEffects;

public sealed class VintageJsOutput
{
    public Image Image { get; internal set; }
}
