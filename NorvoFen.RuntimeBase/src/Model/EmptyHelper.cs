/*
 * Treats a null reference and an object whose IsEmpty is true alike as empty.
 */
namespace NorvoFen.RuntimeBase.Model
{
    public static class EmptyHelper
    {
        public static bool IsNullOrEmpty(this IEmpty? obj)
        {
            return obj is null || obj.IsEmpty;
        }
    }
}
