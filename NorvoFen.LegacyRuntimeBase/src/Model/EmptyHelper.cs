/*
 * Extension that treats a null IEmpty the same as an empty one.
 */
#region using

using NorvoFen.CommonInterfaces;

#endregion

namespace NorvoFen.LegacyRuntimeBase.Model
{
	public static class EmptyHelper
	{
		public static bool IsNullOrEmpty (this IEmpty obj)
		{
			return obj == null || obj.IsEmpty;
		}
	}
}
