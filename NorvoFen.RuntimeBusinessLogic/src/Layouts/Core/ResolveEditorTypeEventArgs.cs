/*
 * Carries a layout configuration item to a resolver, which sets the value type and can set an
 * editor type and a type converter for it.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

public class ResolveEditorTypeEventArgs : EventArgs
{
    public ResolveEditorTypeEventArgs(LayoutConfigurationItem layoutItem)
    {
        LayoutItem = layoutItem;
    }

    public LayoutConfigurationItem LayoutItem { get; }

    public Type EditorType { get; set; }

    public Type Type { get; set; }

    public Type TypeConverter { get; set; }
}
