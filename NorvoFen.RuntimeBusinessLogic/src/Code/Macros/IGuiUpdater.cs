/*
 * Callback for refreshing the display, or moving it, to a page given by ID.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Macros {
    public interface IGuiUpdater {
        void RefreshDisplay(int pageID);
        void NavigateDisplayToPage(int pageID);
    }
}
