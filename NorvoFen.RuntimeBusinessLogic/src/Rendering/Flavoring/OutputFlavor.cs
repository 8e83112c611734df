/*
 * Flag values: Preview is 2, Output is 4, All combines them as 6.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring
{
    [Flags]
    public enum OutputFlavor
    {
        None = 0,
        Preview = 1 << 0x01,
        Output = 1 << 0x02,
        All = Preview | Output,
    }
}
