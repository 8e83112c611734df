/*
 * Adds two helpers to area definitions: a display name that falls back from UIName to Name to an
 * empty string, and a picker for an area list's default content area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files
{
  /// <summary>
  /// Provides additional functionality for
  /// <see cref="PageTemplateAreaInfo"/>
  /// </summary>
  public static class PageTemplateAreaInfoExtensions
  {
    private const string DefaultContentAreaName = "Standard";
    public static string GetUiNameIntelli( this PageTemplateAreaInfo areaInfo )
    {
      if( !string.IsNullOrEmpty( areaInfo.UIName ) ) return areaInfo.UIName;
      return areaInfo.Name ?? string.Empty;
    }
    public static PageTemplateAreaInfo? FindDefaultContentArea( this IEnumerable<PageTemplateAreaInfo> areaInfos )
    {
      // A null sequence becomes empty, and areas with blank names are dropped before either
      // lookup.
      PageTemplateAreaInfo[] pti = areaInfos?.Where( area => !string.IsNullOrWhiteSpace( area.Name ) ).ToArray() ?? Array.Empty<PageTemplateAreaInfo>();
      // An area named "Standard" in any letter case wins; otherwise the first named area, or null
      // if none remain.
      return pti.FirstOrDefault( area => string.Equals( area.Name, DefaultContentAreaName, StringComparison.OrdinalIgnoreCase ) ) ??
             pti.FirstOrDefault();
    }
  }
}
