// The navigation context flags that the browser hands with a navigation error.
using System;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
    [Flags]
    public enum UrlContext
    {
        None = 0x0,
        Unloading = 0x1,
        UserInited = 0x2,
        First = 0x4,
        OverrideKey = 0x8,
        ShowHelp = 0x10,
        HtmlDialog = 0x20,
        FromDialogChild = 0x40,
        UserRequested = 0x80,
        UserAllowed = 0x100
    }
}
