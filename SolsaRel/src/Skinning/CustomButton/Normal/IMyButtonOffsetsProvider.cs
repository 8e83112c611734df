/*
 * Contract exposing two settable Point offsets, for image and caption.
 */
using System.Drawing;
namespace SolsaRel.Skinning.CustomButton.Normal
{
    public interface IMyButtonOffsetsProvider
    {
        Point InternalImageOffset { get; set; }
        Point InternalCaptionOffset { get; set; }
    }
}
