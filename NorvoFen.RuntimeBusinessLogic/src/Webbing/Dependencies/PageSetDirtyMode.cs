/*
 * Page dirty targets as bits 1, 2 and 4; All is 7.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
    public enum PageSetDirtyMode
    {
        Preview = 1,
        Output = 2,
		PreviewDelayed = 4,
        All = Preview | Output | PreviewDelayed,
    }
}
