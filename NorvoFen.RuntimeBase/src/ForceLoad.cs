/*
 * Declares an empty sealed class with no members or behavior.
 */
namespace NorvoFen.RuntimeBase
{
	public sealed class ForceLoad
	{
	}
}
