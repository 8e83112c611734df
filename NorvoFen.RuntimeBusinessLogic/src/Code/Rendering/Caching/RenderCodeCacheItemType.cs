/*
 * Cache item kinds. Undefined is -1 and the others are 101 to 103, so a zero-initialized value
 * matches no member.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Caching {
    public enum RenderCodeCacheItemType {
        Undefined = -1,
        PageItem = 101,
        AreaGrid = 102,
        MenuGrid = 103
    }
}
