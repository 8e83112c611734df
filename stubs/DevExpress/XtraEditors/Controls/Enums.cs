// Stand-in for DevExpress.XtraEditors.Controls enums (border styles, button kinds, check state, text edit style).
namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, OK, Plus, Minus, Redo, Undo, Delete, Search, Clear, SpinUp, SpinDown, SpinRight, SpinLeft, DropDown }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum PopupBorderStyles { Default, NoBorder, Simple, Flat, Style3D }
}
