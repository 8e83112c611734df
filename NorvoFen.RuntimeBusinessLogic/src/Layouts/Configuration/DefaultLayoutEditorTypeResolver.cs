/*
 * Maps a layout configuration item's editor type name, ignoring case, to the CLR type of its
 * value; every custom selection editor stores a string, and unknown names also fall back to
 * string.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;

public static class DefaultLayoutEditorTypeResolver
{
    public static void Resolve(ResolveEditorTypeEventArgs args)
    {
        // The name is lowercased so the constant cases match any casing; for example
        // "System.Int32" becomes "system.int32" and resolves to int. A null name would throw here.
        switch (args.LayoutItem.EditorTypeName.ToLowerInvariant())
        {
            case "zeta.colorselection":
                args.Type = typeof(string);
                break;
            // This guard compares without regard to case, which has the same effect as a constant
            // case on the lowercased name.
            case var _ when args.LayoutItem.EditorTypeName.EqualsNoCase("zeta.fontfamilyselection"):
                args.Type = typeof(string);
                break;
            case "zeta.fontsizeselection":
                args.Type = typeof(string);
                break;
            case "zeta.opacityselection":
                args.Type = typeof(string);
                break;
            case "zeta.imageselection":
                args.Type = typeof(string);
                break;
            case "zeta.logoselection":
                args.Type = typeof(string);
                break;
            case "zeta.fileselection":
                args.Type = typeof(string);
                break;
            case "zeta.listselection":
                args.Type = typeof(string);
                break;
            case "system.string":
                args.Type = typeof(string);
                break;
            case "system.boolean":
                args.Type = typeof(bool);
                break;
            case "system.int32":
                args.Type = typeof(int);
                break;
            case "system.double":
                args.Type = typeof(double);
                break;
            default:
                // Fallback to string
                args.Type = typeof(string);
                break;
        }

        // These are always cleared, whatever a caller set before, so no custom editor or converter
        // is applied.
        args.EditorType = null;
        args.TypeConverter = null;
    }
}
