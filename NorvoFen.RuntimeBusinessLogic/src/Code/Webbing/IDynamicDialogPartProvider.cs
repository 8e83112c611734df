/*
 * Supplies a dialog part with its element style, a dictionary of element values keyed by string,
 * and the page item it belongs to.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing
{
    public interface IDynamicDialogPartProvider
    {
        WebStyleBase ElementStyle { get; }
        StringObjectDictionary ElementValues { get; }
        WebPageItem PageItem { get; }
    }
}
