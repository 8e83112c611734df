// Namespaces of the suite that the project's files import (in using directives) without naming any of their types; each holds one internal marker so that those directives resolve.
namespace DevExpress.Accessibility { internal static class NamespaceMarker { } }
namespace DevExpress.Data.Access { internal static class NamespaceMarker { } }
namespace DevExpress.Data.Filtering { internal static class NamespaceMarker { } }
namespace DevExpress.Skins.XtraForm { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Controls { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Drawing.Helpers { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Menu { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars.Ribbon.Filtering { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars.Ribbon.Internal { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars.Ribbon.TouchUI { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.DXErrorProvider { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.Mask { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.Painters { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.TextEditController { internal static class NamespaceMarker { } }
namespace DevExpress.XtraPrinting { internal static class NamespaceMarker { } }
namespace DevExpress.XtraTab.Drawing { internal static class NamespaceMarker { } }
namespace DevExpress.XtraVerticalGrid { internal static class NamespaceMarker { } }

namespace DevExpress.Utils.Paint
{
    /// <summary>Named by an alias directive of 024 only; holds nothing.</summary>
    public static class NativeMethods { }
}
