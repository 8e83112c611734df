/*
 * Carries the source image and effect settings into VintageJs.Calculate.
 */
using System.Drawing;

namespace NorvoFen.ImageEffects;

public sealed class VintageJsInput
{
    public Image Image { get; set; }

    public VintageJsEffect Effect { get; set; }
}
