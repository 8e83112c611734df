/*
 * Contract exposing a read-only IsGrayed flag for label controls.
 */
namespace SolsaRel.Skinning.CustomLabelEdit
{
    public interface IMyLabelControl
    {
        bool IsGrayed { get; }
    }
}
