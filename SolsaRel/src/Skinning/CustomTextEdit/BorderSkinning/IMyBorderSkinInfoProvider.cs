namespace SolsaRel.Skinning.CustomTextEdit.BorderSkinning
{
    /// <summary>
    /// An editor whose border is painted from skin elements by state (MySkinTextBorderPainter).
    /// </summary>
    public interface IMyBorderSkinInfoProvider
    {
        MyBorderSkinInfo BorderSkinInfo { get; }
        bool WantHoverBorder { get; }
        bool WantFocusBorder { get; }
        bool WantDisabledBorder { get; }
    }
}
