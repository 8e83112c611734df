/*
 * Common view of the four content levels for symlinking: IDs, source and target links, and the
 * parent and children in the content tree. SymlinkElementType names which level an entity is.
 */
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;

public interface ISymlinkableEntity
{
	int ID { get; }
	int WasCopiedFromEntityID { get; }
	int TargetEntityID { get; }
	SymlinkElementType ElementType { get; }
	ISymlinkableEntity Target { get; }
	ISymlinkableEntity Parent { get; }
	ISymlinkableEntity[] Children { get; }
	bool IsSymlink { get; }
	bool IsTarget { get; }
}

public enum SymlinkElementType
{
   Article,

   Column,

   Paragraph,

   Container
}
