/*
 * Moves configurable values between themes and layouts. Layout configuration items are linked to
 * theme items when their ThemeItemUniqueID matches the theme item's UniqueID, compared without
 * regard to case. A theme can be applied to a layout, merged with another theme, or built from a
 * layout's current user values, either in memory or saved as a new theme folder. ThemeEnableLayout
 * creates the links in the first place by giving each colour-selection item a colorAccentNN ID.
 * translateType accepts only the colour-selection editor type, so building a theme throws if any
 * linked layout item uses another editor type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;

namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
    public class ThemeController
    {
        private readonly IRuntimeBusinessLogicHost _host;

        #region Constructors

        public ThemeController(IRuntimeBusinessLogicHost host)
        {
            _host = host;
        }

        #endregion Constructors

        #region public methods

        /// <summary>
        /// For each theme item, every layout item linked to its UniqueID gets the theme item's
        /// CalculatedValue. The theme's folder name is then recorded in the project's dynamic
        /// settings, and the application cache is cleared once all values are set.
        /// </summary>
        public void ApplyThemeToLayout(Theme theme, Layout layout, WebProject webProject)
        {
            foreach (ThemeItem item in theme.Configuration.AllItems)
                applyItemToLayout(item, layout);

            webProject.SettingsDynamic["ThemeFolderName"] = theme.FolderName;

            _host.AppCacheManager.ClearAll();
        }

        /// <summary>
        /// If either theme is null, the other is returned as it is, so two nulls give null.
        /// Otherwise the result starts from a clone of leadingTheme, takes values from
        /// themeWithValues for matching UniqueIDs, and adds items found only in themeWithValues.
        /// For example, leading {A=1, B=2} merged with {B=5, C=7} gives {A=1, B=5, C=7}.
        /// </summary>
        public Theme MergeThemes(Theme leadingTheme, Theme themeWithValues)
        {
            if (themeWithValues == null)
                return leadingTheme;

            if (leadingTheme == null)
                return themeWithValues;

            Theme mergedTheme = leadingTheme.Clone();

            // values from current items
            foreach (ThemeItem leadingThemeItem in mergedTheme.Configuration.AllItems)
            {
                ThemeItem item = themeWithValues.Configuration.AllItems.GetByUniqueID(leadingThemeItem.UniqueID);
                if (item != null)
                    leadingThemeItem.Value = item.Value;
            }

            // new / missing items
            foreach (ThemeItem themeItem in themeWithValues.Configuration.AllItems)
            {
                ThemeItem targetThemeItem = mergedTheme.Configuration.AllItems.GetByUniqueID(themeItem.UniqueID);
                if (targetThemeItem == null)
                {
                    // The missing item is cloned with the merged configuration as its owner before
                    // it is added.
                    ThemeItem clonedItem = themeItem.Clone(mergedTheme.Configuration);
                    mergedTheme.Configuration.AllItems.SetOrAdd(clonedItem);
                }
            }

            return mergedTheme;
        }

        /// <summary>
        /// Builds a theme with no folder and a new configuration ID. It holds one end-user-visible
        /// item for each layout item that has a ThemeItemUniqueID. Each value comes from the
        /// layout's user definition for that item, turned into a string, and a null value stays
        /// null.
        /// </summary>
        public Theme GetThemeFromLayout(Layout layout)
        {
            Theme t = new Theme(_host, null);
            t.Configuration.GenerateNewID();

            foreach (LayoutConfigurationItem item in layout.Configuration.AllItems)
            {
                if (!string.IsNullOrEmpty(item.ThemeItemUniqueID))
                {
                    object val = layout.UserItemDefinitions[item].Value;
                    t.Configuration.AllItems.SetOrAdd(new ThemeItem(t.Configuration)
                    {
                        IsEndUserVisible = true,
                        UniqueID = item.ThemeItemUniqueID,
                        Value = val == null ?  null : val.ToString(),
                        Type = translateType(item.EditorTypeName)
                    });
                }
            }

            return t;
        }

        /// <summary>
        /// Creates a uniquely named subfolder under the layout's LocalThemesFolder. It fills a
        /// theme the same way GetThemeFromLayout does, but leaves IsEndUserVisible unset. It then
        /// stores the configuration and clears the theme manager's cache. ThemeName keeps newName
        /// exactly as given, while the folder name is a cleaned-up version that may have a suffix
        /// added to make it unique.
        /// </summary>
        public DirectoryInfo CreateThemeFromLayout(Layout layout, string newName)
        {
            DirectoryInfo themeBaseFolder = layout.LocalThemesFolder;
            DirectoryInfo newThemeFolder = new DirectoryInfo(PathHelper.Combine(themeBaseFolder.FullName, makeUniqueThemeFolderName(themeBaseFolder, newName)));
            newThemeFolder.Create();

            Theme t = new Theme(_host, newThemeFolder);
            t.Configuration.GenerateNewID();
            t.Configuration.ThemeName = newName;

            foreach (LayoutConfigurationItem item in layout.Configuration.AllItems)
            {
                if (!string.IsNullOrEmpty(item.ThemeItemUniqueID))
                {
                    object val = layout.UserItemDefinitions[item].Value;
                    t.Configuration.AllItems.SetOrAdd(new ThemeItem(t.Configuration)
                    {
                        UniqueID = item.ThemeItemUniqueID,
                        Value = val == null ?  null : val.ToString(),
                        Type = translateType(item.EditorTypeName)
                    });
                }
            }

            t.Configuration.Store();
            ((IActivatableCache)_host.ThemeManager).ClearCache();

            return newThemeFolder;
        }

        /// <summary>
        /// The comparison ignores case. Only "zeta.colorselection" maps to a type, which is Color,
        /// and any other name throws ArgumentOutOfRangeException. A null name throws when
        /// ToLowerInvariant is called.
        /// </summary>
        private static ThemeItemType translateType(string editorTypeName)
        {
            string editorTypeNameLower = editorTypeName.ToLowerInvariant();
            switch (editorTypeNameLower)
            {
                case "zeta.colorselection":
                    return ThemeItemType.Color;
                default:
                    throw new ArgumentOutOfRangeException("editorTypeName");
            }
        }


        /// <summary>
        /// Marks the layout as themable and collects its colour-selection items. Each distinct
        /// default value, ignoring case, gets an index starting at 1. Every item with that value is
        /// then linked to "colorAccentNN". For example, items a=#FF0000, b=#00ff00 and c=#ff0000,
        /// sorted as a, b, c, give a and c colorAccent01 and b colorAccent02.
        /// </summary>
        public void ThemeEnableLayout(Layout layout)
        {
            layout.Configuration.SupportsTheming = true;

            List<LayoutConfigurationItem> colorConfig = new List<LayoutConfigurationItem>();
            foreach (LayoutConfigurationItem item in layout.Configuration.AllItems)
            {
                string editTypeLower = item.EditorTypeName.ToLowerInvariant();
                switch (editTypeLower)
                {
                    case "zeta.colorselection":
                        colorConfig.Add(item);
                        break;
                }
            }

            // Sorting by UniqueID fixes the order in which default values are first seen, and that
            // order sets which accent number each colour gets.
            colorConfig.Sort(delegate(LayoutConfigurationItem x, LayoutConfigurationItem y) { return x.UniqueID.CompareTo(y.UniqueID); });

            List<string> colorStore = new List<string>();
            List<Pair<string, int>> colorTable = new List<Pair<string, int>>();
            int nextTableFreeIndex = 1;
            foreach (LayoutConfigurationItem item in colorConfig)
            {
                // Values are lowercased so that colours differing only in case share one table
                // entry.
                string itemVal = (item.DefaultValue.ToString()).ToLowerInvariant();

                if (colorStore.Contains(itemVal))
                    continue;

                colorStore.Add(itemVal);
                colorTable.Add(new Pair<string, int>(itemVal, nextTableFreeIndex));
                nextTableFreeIndex++;
            }

            foreach (LayoutConfigurationItem item in colorConfig)
            {
                // The lookup ignores case, so it finds the entry that was added for this item's
                // own lowercased default value.
                Pair<string, int> pair = colorTable.Find(delegate(Pair<string, int> x) { return
                    string.Compare(x.First, item.DefaultValue.ToString(), true) == 0; });

                // The "00" format pads to at least two digits, so index 3 becomes colorAccent03
                // and index 100 becomes colorAccent100.
                string newGenUniqueID = string.Format("colorAccent{0:00}", pair.Second);
                item.ThemeItemUniqueID = newGenUniqueID;
            }
        }
        #endregion

        #region Private methods
        private static void applyItemToLayout(ThemeItem item, Layout layout)
        {
            IEnumerable<LayoutConfigurationItem> items = getLayoutConfigurationItemsByThemeItemUniqueID(item.UniqueID, layout);

            foreach (LayoutConfigurationItem i in items)
            {
                 // Several layout items can share one theme item ID, and each of them gets the
                 // same value.
                 layout.UserItemDefinitions[i].Value = item.CalculatedValue;
            }
        }

        private static IEnumerable<LayoutConfigurationItem> getLayoutConfigurationItemsByThemeItemUniqueID(string themeItemUniqueID, Layout layout)
        {
            List<LayoutConfigurationItem> lcis = new List<LayoutConfigurationItem>();
            foreach (LayoutConfigurationItem item in layout.Configuration.AllItems)
            {
                // Items with no ThemeItemUniqueID are skipped. The match ignores case.
                if (item.ThemeItemUniqueID != null && string.Compare(item.ThemeItemUniqueID, themeItemUniqueID, true) == 0)
                {
                    lcis.Add(item);
                }
            }
            return lcis.ToArray();
        }

        private static string makeUniqueThemeFolderName(FileSystemInfo themeBaseFolder, string newName)
        {
            // Spaces are allowed in the cleaned-up name, so a theme name with spaces keeps them in
            // its folder name.
            string uniqueFolderPath = ProducerFileHelper.GetUniqueFolderNameInFolder(themeBaseFolder.FullName, ProducerStringHelper.MakeValidFileName(newName, new ValidFileOrFolderNameParameters { AdditionalValidChars = new[] { ' ' } }));
            string folderName = PathHelper.GetNameWithExtension(uniqueFolderPath.TrimEnd('\\')); // remove backslash
            return folderName;
        }
        #endregion
    }

    /// <summary>
    /// A plain list of themes, with no members of its own.
    /// </summary>
    public class ThemeCollection : List<Theme>
    {
    }
}
