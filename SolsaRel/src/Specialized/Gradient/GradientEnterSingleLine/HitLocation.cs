namespace SolsaRel.Specialized.Gradient.GradientEnterSingleLine
{
    /// <summary>
    /// Where the mouse is over the single-line gradient control: outside, on the gradient, or on
    /// one of its two buttons.
    /// </summary>
    internal enum HitLocation
    {
        OutsideControl,
        Inside,
        ButtonEdit,
        ButtonDelete
    }
}
