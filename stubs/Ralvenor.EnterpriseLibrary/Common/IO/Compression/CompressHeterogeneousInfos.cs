// Stand-in for the maker's Ralvenor.EnterpriseLibrary (CompressHeterogeneousInfos): the entries of a ZIP file to write.
using System.Collections.Generic;

namespace Ralvenor.EnterpriseLibrary.Common.IO.Compression
{
    public class CompressHeterogeneousInfos : List<CompressHeterogeneousInfo>
    {
        public void AddBytes(byte[] bytes, string relativeFilePath)
        {
            Add(new CompressHeterogeneousInfo
            {
                Type = CompressHeterogeneousInfo.InfoType.Bytes,
                Bytes = bytes,
                RelativeFilePath = relativeFilePath
            });
        }
    }
}
