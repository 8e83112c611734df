/*
 * Maps a project's native layout name to the ordered places where its pre-upgrade header can be:
 * an article, page attributes, or the layout's stock image. It also decides whether the header
 * upgrade handles a project at all. Layout names are compared case-insensitively against a fixed
 * table, and a layout missing from the table gets a default of article, then attribute.
 * HeaderOnPageLocator tries the places in each entry's order, so the first place holding a header
 * wins.
 */
using System;
using System.Configuration;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
  internal sealed class HeaderLookupInfo
  {
    public static bool IsProcessableProject(WebProject project)
    {
      // Null and widget projects are rejected outright. Because && binds tighter than ||, the
      // forceIsProcessableHeaderProject appSettings flag admits any other project, even one whose
      // layout is undefined, missing or not in Infos.
      return project != null && !project.IsWidgetWebProject &&
             (project.SettingsLayout.IsLayoutDefined && project.SettingsLayout.ExistsLayout &&
              Infos.Any(
                info =>
                string.Equals(info.LayoutName, NativeLayoutNameHelper.GetNativeLayoutName(project),
                              StringComparison.InvariantCultureIgnoreCase))
              ||
              ConvertHelper.ToBoolean(
                ConfigurationManager.AppSettings[
                  "forceIsProcessableHeaderProject" /* maintainance: for projects with fishy layouts */]));
    }

    /// <summary>
    /// Builds a new instance with a null layout name on every read. It checks article first, then
    /// attributes, and never the layout.
    /// </summary>
    private static HeaderLookupInfo def
    {
      get
      {
        return new HeaderLookupInfo(null, HeaderLocation.Article, HeaderLocation.Attribute);
      }
    }
    public static HeaderLookupInfo GetLookupInfo(WebProject project)
    {
      // A project admitted only through the config flag can have a layout that is not in Infos.
      // FirstOrDefault then yields null and the default is used.
      if (IsProcessableProject(project))
        return Infos.FirstOrDefault(info => string.Equals(info.LayoutName, NativeLayoutNameHelper.GetNativeLayoutName(project), StringComparison.InvariantCultureIgnoreCase)) ?? def;
      return def;
    }

    /// <summary>
    /// The params order is kept as given and sets the order in which places are tried.
    /// </summary>
    public HeaderLookupInfo(string layoutName, params HeaderLocation[] where)
    {
      LayoutName = layoutName;
      Where = where;
    }

    public string LayoutName { get; private set; }
    public HeaderLocation[] Where { get; private set; }
    public bool CanTakeImageFromLayoutAndTextFromAttributes
    {
      get
      {
        // True only when both attribute and layout are listed. Boxes yields true, while Smart
        // Responsive (article, layout) and Spring (article, attribute) yield false. When true, the
        // layout path also reads the page's header attributes for title and text.
        return Where != null && Where.Length > 1 && Where.Contains(HeaderLocation.Attribute) &&
               Where.Contains(HeaderLocation.Layout);
      }
    }

    /// <summary>
    /// Names must match NativeLayoutNameHelper output up to case. Only the first entry with a given
    /// name is ever found.
    /// </summary>
    public static readonly HeaderLookupInfo[] Infos = new[]
      {
        new HeaderLookupInfo("Boxes", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Clean Style", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Contemporary Responsive", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Dokumentation Responsive", HeaderLocation.Article),        
        new HeaderLookupInfo("Golf", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Info", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Info Blue", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Info Green", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Kommunal", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Magazin", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),        
        new HeaderLookupInfo("Metro Responsive", HeaderLocation.Article),
        new HeaderLookupInfo("Modern Responsive", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Outdoor", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Panorama Responsive", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Portfolio Responsive", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Simple Responsive", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Smart Responsive", HeaderLocation.Article, HeaderLocation.Layout),
        new HeaderLookupInfo("Spring", HeaderLocation.Article, HeaderLocation.Attribute),
        new HeaderLookupInfo("Square", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Technical", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Textile Responsive", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Travel", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Travel Neutral", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Travel Stylish", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
        new HeaderLookupInfo("Tweet", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
      };
  }
}
