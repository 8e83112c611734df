/*
 * A list of render file-operation job infos that adds a bulk remove taking any sequence of
 * entries.
 */
using System.Collections.Generic;
using System.Collections;
using Zeta.EnterpriseLibrary.Common;
using System.Security.Permissions;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations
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

		public RenderFileOperationJobInfoCollection(int capacity)
			: base(capacity)
		{
		}

		public void RemoveRange(IEnumerable<RenderFileOperationJobInfo> range)
		{
			if (range != null)
			{
				foreach (RenderFileOperationJobInfo operation in range)
				{
					// Each element removes at most its first equal entry in the list, using the
					// element type's default equality; elements that aren't in the list are
					// skipped, and a null range removes nothing.
					Remove(operation);
				}
			}
		}
	}
}
