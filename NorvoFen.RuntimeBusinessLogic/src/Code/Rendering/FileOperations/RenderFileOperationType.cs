/*
 * Kinds of render file operation, each tagged with an image key and a colour for display. Unknown
 * is -1 and carries null for both, so display code must handle missing values.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Sys.Logging;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations
{
    public enum RenderFileOperationType
    {
        [ImageKey( null )]
        [Color( null )]
        Unknown = -1,

        [ImageKey( "green" )]
        [Color( "#008000" )]
        Copy = 0,

        [Color( "#800000" )]
        [ImageKey( "red" )]
        Delete = 1
    }
}
