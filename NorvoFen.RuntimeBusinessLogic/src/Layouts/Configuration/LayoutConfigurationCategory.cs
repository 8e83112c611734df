/*
 * Holds one category of a layout configuration: a named list of groups with a visibility, read
 * from a JSON object and written back in the same shape. Load reads the category's own fields
 * first and then builds one LayoutConfigurationGroup per entry in "groups", giving each group its
 * position. Item queries flatten the groups' items in group order. GetPropertyGridProvider wraps
 * the category in a designer grid provider for a given variant.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration
{
    [DebuggerDisplay("{Name}")]
    public class LayoutConfigurationCategory
    {
        /// <summary>
        /// Groups are kept in the order they appear in the JSON, and only Load fills this list.
        /// </summary>
        private readonly List<LayoutConfigurationGroup> _groups;

        public LayoutConfigurationCategory(LayoutConfiguration configuration)
        {
            _groups      = new List<LayoutConfigurationGroup>();
            Configuration = configuration;
            Visibility    = LayoutElementVisibility.Full;
            // Each instance gets a fresh GUID. Store does not write it, so a category loaded again
            // gets a new ID.
            UniqueID      = Guid.NewGuid().ToString();
        }

        public LayoutConfiguration Configuration { get; }
        public LayoutElementVisibility Visibility { get; private set; }
        public string Name { get; private set; }
        public string LayoutEditorHighlightSelector { get; private set; }
        public string UniqueID { get; }

        public Layout Layout
        {
            get { return Configuration.Layout; }
        }

        public int GroupCount
        {
            get { return _groups.Count; }
        }

        public LayoutConfigurationItem GetItemByUniqueID([NotNull] string uniqueID)
        {
            // Searches every visibility with links left unresolved, so the item itself is matched
            // rather than the item it links to. The comparison ignores case, and Find returns the
            // first match in group order, or null when nothing matches.
            var c = new List<LayoutConfigurationItem>(GetAllItems(
                LayoutElementVisibility.All, false));
            return c.Find((LayoutConfigurationItem i) => (
                string.Compare(i.UniqueID, uniqueID, StringComparison.OrdinalIgnoreCase) == 0));
        }

        public override string ToString()
        {
            return Name;
        }

        public bool HasItemsWithVisibility(LayoutElementVisibility visibility)
        {
            return _groups.Any(group => group.HasItemsWithVisibility(visibility));
        }

        public LayoutConfigurationItem[] GetAllItems(
            LayoutElementVisibility visibility, bool resolveLinks,
            [CanBeNull] IList<string> ignoreLayoutItemUniqueIDs = null)
        {
            var items = new List<LayoutConfigurationItem>();

            // Each group filters by visibility, link resolution and the ignore list. Groups that
            // yield nothing are skipped and the rest are appended in group order, so two groups
            // holding A, B and C give A, B, C.
            foreach (var layoutConfigurationItem in _groups
                .Select(g => g.GetItems(visibility, resolveLinks, ignoreLayoutItemUniqueIDs))
                .Where(i => (i != null) && (i.Length > 0)))
            {
                items.AddRange(layoutConfigurationItem);
            }
            return items.ToArray();
        }

        public LayoutConfigurationCategoryDesignerGridProvider GetPropertyGridProvider(
            [NotNull] Ref<LayoutVariant> variant, LayoutElementVisibility visibility, string filter,
            bool hasUnicodeFont)
        {
            return new LayoutConfigurationCategoryDesignerGridProvider(variant, this, visibility,
                filter, hasUnicodeFont);
        }

        internal void Load([NotNull] JObject category)
        {
            Name      = category["name"].ValueLazy<string>();
            // An absent "visibility" falls back to All, which matches Store leaving All out.
            // Visibility must be set before the groups load, because each group takes it as its
            // own default.
            Visibility =
                category["visibility"].ValueLazyEnumFromString(LayoutElementVisibility.All);
            LayoutEditorHighlightSelector = category["leHighlightSelector"].ValueLazy<string>();

            // Clearing makes a second Load replace the groups instead of adding to them.
            _groups.Clear();

            var groups = (JArray)category["groups"];
            var index  = 0;
            if (groups != null)
            {
                foreach (var group in groups)
                {
                    // The group keeps its zero-based position to build its ordered display name.
                    var groupConfiguration = new LayoutConfigurationGroup(this, index);
                    groupConfiguration.Load((JObject)group);
                    _groups.Add(groupConfiguration);
                    ++index;
                }
            }
        }

        internal JObject Store()
        {
            var retVal = new JObject();
            // Name and selector are written even when they are null, which produces JSON nulls.
            retVal.Add(new JProperty("name", Name));
            retVal.Add(new JProperty("leHighlightSelector", LayoutEditorHighlightSelector));

            if (Visibility != LayoutElementVisibility.All)
                retVal.Add("visibility", Visibility.ToString());

            var groups = new JArray();
            foreach (var group in _groups)
                groups.Add(group.Store());
            retVal.Add("groups", groups);

            return retVal;
        }
    }
}
