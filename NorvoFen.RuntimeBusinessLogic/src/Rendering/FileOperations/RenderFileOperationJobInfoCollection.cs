/*
 * A list of file-operation job infos, with a constructor that fills it from any existing sequence.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    public class RenderFileOperationJobInfoCollection : List<RenderFileOperationJobInfo>
    {
        public RenderFileOperationJobInfoCollection()
        {
        }

        public RenderFileOperationJobInfoCollection(IEnumerable<RenderFileOperationJobInfo> collection)
            : base(collection)
        {
        }
    }
}
