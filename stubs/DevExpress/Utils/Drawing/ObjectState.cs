// Stand-in for DevExpress.Utils.Drawing.ObjectState: the state flags of a painted element.
using System;

namespace DevExpress.Utils.Drawing
{
    [Flags]
    public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8, Focused = 16 }
}
