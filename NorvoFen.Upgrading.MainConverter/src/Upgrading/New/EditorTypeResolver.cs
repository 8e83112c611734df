/*
 * Makes every layout configuration item edit as a plain string, with no editor or converter.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.New {
  internal static class EditorTypeResolver {
    public static void DoResolve(ResolveEditorTypeEventArgs args) {
      args.Type = typeof(string);
      args.EditorType = null;
      args.TypeConverter = null;
    }
  }
}
