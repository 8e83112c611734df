/*
 * Holds one group of configuration items inside a category, read from a JSON object and written
 * back in the same shape. Load builds one LayoutConfigurationItem per entry in "items" and takes
 * the category's visibility as its default. GetItems filters the items for the category's queries.
 * GroupNameWithOrder prefixes the name so the grid can keep the configured order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using JetBrains.Annotations;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration
{
    [DebuggerDisplay("{Name}")]
    public class LayoutConfigurationGroup
    {
        /// <summary>
        /// Zero-based position within the category, set once when the category's Load creates the
        /// group.
        /// </summary>
        private readonly int _index;
        /// <summary>
        /// U+200B is the zero-width space, so the repeated prefix does not show in the label.
        /// </summary>
        private const char OrderChar = '\u200B';
        private readonly List<LayoutConfigurationItem> _items;

        public LayoutConfigurationGroup([JetBrains.Annotations.NotNull] LayoutConfigurationCategory category, int index)
        {
            _index = index;

            _items   = new List<LayoutConfigurationItem>();
            Category = category;
            Visibility = LayoutElementVisibility.Full;
        }

        public LayoutConfigurationCategory Category { get; }

        public LayoutElementVisibility Visibility { get; private set; }
        public string Name { get; private set; }
        public string LayoutEditorHighlightSelector { get; private set; }

        /// <summary>
        /// Propertygrid halts sorting of groups by alphabetic sorting.
        /// This function messes around with the above fact by
        /// keeping the real group name always the same
        /// but modify the order of the groups in the propertygrid
        /// reversly to configured order.
        /// </summary>
        public string GroupNameWithOrder
        {
            get
            {
                // Example: with 3 groups, the group at index 0 gets 3 prefix characters and the
                // group at index 2 gets 1, so earlier groups carry longer prefixes. The count is
                // worked out on each call, so it follows GroupCount after a reload.
                var index = Category.GroupCount - _index;

                return new string(OrderChar, index) + Name;
            }
        }

        public bool HasItemsWithVisibility(LayoutElementVisibility visibility)
        {
            // Visibility is a set of flags: an item qualifies when its flags share any bit with
            // the requested ones.
            return _items.Any(item => (item.Visibility & visibility) != 0);
        }

        public LayoutConfigurationItem[] GetItems(LayoutElementVisibility visibility, bool resolveLinks, [CanBeNull] IList<string> ignoreLayoutItemUniqueIDs)
        {
            var retVal = new List<LayoutConfigurationItem>();
            // Items whose ID is on the ignore list are dropped first, and a null ID is compared as
            // an empty string. A null list ignores nothing.
            foreach (var item in _items
                .Where(i =>
                    (ignoreLayoutItemUniqueIDs == null) ||
                    !ignoreLayoutItemUniqueIDs.Contains(i.UniqueID ?? string.Empty))
            )
            {
                // This is the same shared-bit test as in HasItemsWithVisibility. With
                // resolveLinks, the linked effective item is returned in place of the item,
                // keeping the group's order.
                if ((item.Visibility & visibility) != 0)
                {
                    retVal.Add(resolveLinks ? item.EffectiveItem : item);
                }
            }
            return retVal.ToArray();
        }

        internal void Load(JObject group)
        {
            Name  = group["name"]?.ValueLazy<string>();
            // Falls back to the category's visibility, which is why the category's Load sets its
            // own visibility before it loads the groups.
            Visibility = group["visibility"].ValueLazyEnumFromString(Category.Visibility);
            LayoutEditorHighlightSelector = group["leHighlightSelector"].ValueLazy<string>();

            // Cleared so that a repeated Load replaces the items instead of adding to them.
            _items.Clear();

            var items = (JArray)group["items"];
            if (items != null)
            {
                foreach (var item in items)
                {
                    // Each item gets the category's layout and this group as its owner.
                    var itemConfiguration = new LayoutConfigurationItem(Category.Layout, this);
                    itemConfiguration.Load((JObject)item, null, false);
                    _items.Add(itemConfiguration);
                }
            }
        }

        internal JObject Store()
        {
            var retVal = new JObject();
            retVal.Add(new JProperty("name", Name));
            retVal.Add(new JProperty("leHighlightSelector", LayoutEditorHighlightSelector));

            // Visibility is written only when it differs from the category's. Load falls
            // back to the category's value.
            if (Visibility != Category.Visibility)
                retVal.Add("visibility", Visibility.ToString());

            // Items are stored in list order, so a Store followed by a Load keeps their order.
            retVal.Add("items", new JArray(_items.Select(i => i.Store())));
            return retVal;
        }
    }
}
