/*
 * Whether a symlink change covers the whole entity or only its order position.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;

public enum SymlinkWhatChanged
{
	Full = 0,
	OrderPositionOnly = 1
}
