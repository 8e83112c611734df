namespace NorvoFen.ImageEffects.ImageBlending;

/// <summary>
/// How ImageBlender.BlendImages lays the top image over the base image; both weigh the top image
/// by its own alpha.
/// </summary>
public enum BlendOperation
{
    /// <summary>
    /// Multiply: the frame darkens the picture, white and transparent leave it as it is.
    /// </summary>
    BlendZetaViewFinder,

    /// <summary>
    /// Add ("lighter"): the top image brightens the picture.
    /// </summary>
    BlendZetaLighten,
}
