// Stand-in for the maker's Ralvenor.VoyagerLibrary: the entries of a ZIP file to write.
namespace Ralvenor.VoyagerLibrary.Common.IO.Compression
{
    using System.Collections.Generic;

    public class CompressHeterogeneousInfos : List<CompressHeterogeneousInfo>
    {
    }
}
