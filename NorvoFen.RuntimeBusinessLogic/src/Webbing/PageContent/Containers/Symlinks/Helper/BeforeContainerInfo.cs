/*
 * A snapshot of a container's ID, symlink target and target flag, taken before a store or delete
 * so the later notification can decide what to propagate.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper
{
	internal sealed class BeforeContainerInfo
	{
		public int ContainerID { get; set; }
		public int TargetContainerID { get; set; }
		public bool IsTarget { get; set; }
		public bool IsSymlink
		{
			get
			{
				return TargetContainerID > 0;
			}
		}
		public bool IsNew
		{
			get
			{
				// IDs of zero or below count as a container that has not been stored yet.
				return ContainerID <= 0;
			}
		}
		public StoreInformation StoreInformation { get; set; }
	}
}
