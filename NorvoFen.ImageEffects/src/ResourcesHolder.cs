/*
 * Caches the default viewfinder image after its first access.
 */
using System.Drawing;

namespace NorvoFen.ImageEffects;

internal static class ResourcesHolder
{
    private static Image _i1;

    public static Image DefaultViewFinder => _i1 ??= Resources.DefaultViewFinder;
}
