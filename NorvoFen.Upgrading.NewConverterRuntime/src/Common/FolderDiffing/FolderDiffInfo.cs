/*
 * One compared file pair from a folder diff; either side may be null.
 */
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Common.FolderDiffing
{
    internal sealed class FolderDiffInfo
    {
        public ZlpFileInfo CurrentFileLeft { get; set; }

        public ZlpFileInfo CurrentFileRight { get; set; }
    }
}
