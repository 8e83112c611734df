/*
 * Decides where a project's header can be taken from during the upgrade. A fixed table lists
 * layouts by name together with the header locations each one supports: Article, Attribute and
 * Layout. IsProcessableProject checks whether a project's layout appears in that table, and a
 * configuration switch can force the check to succeed. GetLookupInfo returns the matching table
 * entry, or a fallback entry that allows Article and Attribute.
 * CanTakeImageFromLayoutAndTextFromAttributes then reports whether an entry offers both attribute
 * text and a layout image.
 */
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
    /// <summary>
    /// Infos und Konfigurationen für die Layouts mit ihren Header-Additional-Tags
    /// </summary>
    internal sealed class HeaderLookupInfo
    {
        // hier rein kommen die Infos, welche Layouts überhaupt Header bzw. Tags dafür definiert haben.
        public static readonly HeaderLookupInfo[] Infos = new[]
        {
            new HeaderLookupInfo("Boxes",                  HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
            new HeaderLookupInfo("Clean Style",            HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
            new HeaderLookupInfo("Contemporary Responsive", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
            new HeaderLookupInfo("Dokumentation Responsive", HeaderLocation.Article),
            new HeaderLookupInfo("Golf", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
            new HeaderLookupInfo("Info", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
            new HeaderLookupInfo("Info Blue", HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
            new HeaderLookupInfo("Info Green",  HeaderLocation.Article, HeaderLocation.Attribute, HeaderLocation.Layout),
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

        /// <summary>
        /// True only for a non-null, non-widget project whose layout is defined, exists and is
        /// named in Infos, or when the config override is set.
        /// </summary>
        public static bool IsProcessableProject(WebProject project)
        {
            // The appSetting forceIsProcessableHeaderProject sits inside the parentheses, so it
            // also covers projects without a defined layout, but never null or widget projects;
            // layout names match case-insensitively, so "magazin" finds "Magazin".
            return project != null
                   && !project.IsWidgetWebProject
                   && ((project.SettingsLayout.IsLayoutDefined
                        && project.SettingsLayout.ExistsLayout
                        && Infos.Any(info => string.Equals(info.LayoutName,
                                                           NativeLayoutNameHelper.GetNativeLayoutName(project),
                                                           System.StringComparison.InvariantCultureIgnoreCase)))
                       || Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(
                           System.Configuration.ConfigurationManager.AppSettings["forceIsProcessableHeaderProject"]));
        }

        /// <summary>
        /// Builds a new instance on each access, with no layout name and only Article and
        /// Attribute, so its CanTakeImageFromLayoutAndTextFromAttributes is false.
        /// </summary>
        private static HeaderLookupInfo def
        {
            get { return new HeaderLookupInfo(null, HeaderLocation.Article, HeaderLocation.Attribute); }
        }

        public static HeaderLookupInfo GetLookupInfo(WebProject project, bool force)
        {
            // With force set, the table is searched even for projects that fail
            // IsProcessableProject; an unlisted layout with force gives def, while "Spring" gives
            // its own entry with Article and Attribute.
            return force || IsProcessableProject(project) 
                       ? Infos.FirstOrDefault(info => string.Equals(info.LayoutName,
                                                           NativeLayoutNameHelper.GetNativeLayoutName(project),
                                                           System.StringComparison.InvariantCultureIgnoreCase)) ?? def
                       : def;
        }

        /// <summary>
        /// Keeps the params array exactly as passed, so an entry given no locations gets an empty
        /// array rather than null.
        /// </summary>
        public HeaderLookupInfo(string layoutName, params HeaderLocation[] where)
        {
            LayoutName = layoutName;
            Where = where;
        }

        public string LayoutName { get; private set; }
        public HeaderLocation[] Where { get; private set; }

        /// <summary>
        /// Bild kommt aus Layout, Text kommt aus Attributen
        /// </summary>
        public bool CanTakeImageFromLayoutAndTextFromAttributes
        {
            get
            {
                // Needs both Attribute and Layout in the list: "Boxes" yields true, while "Spring"
                // (no Layout), "Smart Responsive" (no Attribute) and def all yield false.
                return Where != null
                       && Where.Length > 1
                       && Where.Contains(HeaderLocation.Attribute)
                       && Where.Contains(HeaderLocation.Layout);
            }
        }
    }
}
