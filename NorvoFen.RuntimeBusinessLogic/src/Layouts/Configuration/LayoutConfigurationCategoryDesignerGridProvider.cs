/*
 * Builds the property-grid view of one layout configuration category for a chosen variant, and
 * routes the grid's reads and writes to that variant. The constructor turns each visible item that
 * matches the filter, with links resolved, into a PropertySpec. Each spec is tagged with its item
 * and carries a unique-ID attribute. OnGetValue and OnSetValue later read that attribute back to
 * find the item in the layout's configuration and the item's stored value in the variant. A filter
 * is either plain text, matched against item and group names, or a "zple:" spec, matched against
 * an item's preview elements and area names.
 */
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Properties;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration
{
    public sealed class
        LayoutConfigurationCategoryDesignerGridProvider : BaseLayoutConfigurationDesignerGridProvider
    {
        /// <summary>
        /// This prefix switches DoesMatchFilter from name search to preview-element matching, and
        /// it is recognised without regard to case.
        /// </summary>
        public const string FilterZpLePrefix = "zple:";
        /// <summary>
        /// Splits a "zple:" spec into an element part and an area part at the first occurrence of
        /// this separator.
        /// </summary>
        public const string FilterAreaSeparator = "#";

        [NotNull]
        private Hashtable _dataHashtable;

        public LayoutConfigurationCategoryDesignerGridProvider(
            [NotNull] Ref<LayoutVariant> variant, LayoutConfigurationCategory category,
            LayoutElementVisibility visibility, [CanBeNull] string filter,
            bool hasUnicodeFont)
        {
            Variant  = variant;
            Category = category;

            // Links are resolved here, so each property describes the effective item that a link
            // points to.
            var items = category.GetAllItems(visibility, true);

            if (items == null)
                return;

            // A null filter becomes empty and surrounding whitespace is dropped, so " body " and
            // "body" filter alike, and a blank filter lets every item through.
            filter = (filter == null) ? string.Empty : filter.Trim();

            foreach (var layoutItem in items)
            {
                if (string.IsNullOrEmpty(filter) || DoesMatchFilter(layoutItem, filter))
                {
                    var name = layoutItem.Name;

                    var itemGetValueInfo = new LayoutVariantGetValueInfo
                    {
                        ItemUniqueID = layoutItem.UniqueID,
                        Layout       = Category.Layout
                    };

                    // The value stored in the variant takes precedence. When there is no variant
                    // value, no entry, or a null entry, the item's default is used instead.
                    LayoutVariantValue userItem = variant.Value?.GetValue(itemGetValueInfo);
                    var                value    = (userItem == null) ? layoutItem.DefaultValue : userItem.Value;

                    if (value == null)
                        value = layoutItem.DefaultValue;

                    // Formula items get an indicator appended to their displayed name. With
                    // hasUnicodeFont the group label carries the ordering prefix from
                    // GroupNameWithOrder. The value is shown as its list-entry name rather than
                    // its stored form.
                    var propertySpec = new PropertySpec(
                        layoutItem.HasFormula ? LayoutConfigurationItem.AppendFormulaIndicator(name) : name,
                        layoutItem.Type,
                        hasUnicodeFont ? layoutItem.GroupNameWithOrder : layoutItem.GroupName,
                        null,
                        layoutItem.TranslateListEntryFromValueToName(value),
                        layoutItem.EditorType,
                        layoutItem.TypeConverter,
                        layoutItem.UniqueID)
                    {
                        Tag = layoutItem
                    };

                    List<Attribute> listyP;

                    Attribute[] attributes = propertySpec.Attributes;
                    if ((attributes == null) || (attributes.Length <= 0))
                    {
                        listyP = new List<Attribute>();
                    }
                    else
                    {
                        listyP =
                            new List<Attribute>(propertySpec
                                .Attributes); // attribute array of propertySpec is read only!!
                    }

                    // This attribute is how OnGetValue, OnSetValue and getUserItemByPropertySpec
                    // later find the item behind a grid row.
                    listyP.Add(new LayoutConfigurationItemUniqueIDAttribute(layoutItem.UniqueID));

                    // Read-only items are locked in the grid through the standard
                    // ReadOnlyAttribute.
                    if (layoutItem.IsReadOnly)
                        listyP.Add(new ReadOnlyAttribute(true));

                    propertySpec.Attributes = listyP.ToArray();

                    Properties.Add(propertySpec);
                } // if matches filter
            } // for each layout item
        }

        public static bool DoesMatchFilter(
            [NotNull] LayoutConfigurationItem layoutItem, [NotNull] string filter)
        {
            // Example: "zple:BODY#seo download" gives spec "BODY#seo download", element "BODY" and
            // area "seo download". "zple:BODY" gives the element "BODY" and an empty area.
            if (filter.StartsWithNoCase(FilterZpLePrefix))
            {
                // zple:DocumentElement.BODY
                // zple:BODY
                // zple:*
                // zple:BODY#seo download
                // zple:*#seo download

                var spec = filter.Substring(FilterZpLePrefix.Length).Trim(); // is = BODY#seo download
                var ind  = spec.IndexOf(FilterAreaSeparator, StringComparison.Ordinal);
                string zple, areaName;

                if (ind >= 0)
                {
                    zple     = spec.Substring(0, ind);    // BODY
                    areaName = spec.Substring(ind + 1);   // seo download
                }
                else
                {
                    zple     = spec;
                    areaName = string.Empty;
                }

                return coreDoesMatchFilter(layoutItem, zple, areaName);
            }

            // Without the prefix, the filter must be a case-insensitive substring of the item's
            // name or its group name, so "head" matches an item named "Header color".
            return
                doesMatchFilter(layoutItem.Name, filter) ||
                doesMatchFilter(layoutItem.GroupName, filter);
        }

        private static bool coreDoesMatchFilter(
            [NotNull] LayoutConfigurationItem layoutItem, [NotNull] string zple,
            [NotNull] string areaName)
        {
            // An empty element part, as in "zple:" or "zple:#area", matches every item and ignores
            // the area.
            if (string.IsNullOrEmpty(zple))
                return true;

            // With no area, an item matches when any of its preview elements lists "*" or the
            // element name, ignoring case. "zple:*" therefore matches only items whose preview
            // elements list "*", and items without preview elements never match.
            if (string.IsNullOrEmpty(areaName))
            {
                return (layoutItem.PreviewElements != null) &&
                       layoutItem.PreviewElements.Any(
                           p => p.ZpLeEls.Any(q => (q == "*") || q.EqualsNoCase(zple)));
            }

            // With an area, the same preview element must also match the area: either it names no
            // areas at all, or one of its area names equals the requested area, ignoring case.
            return (layoutItem.PreviewElements != null) &&
                   layoutItem.PreviewElements.Any(
                       p => p.ZpLeEls.Any(q => (q == "*") || q.EqualsNoCase(zple)) &&
                            (p.AreaNames.None() ||
                             p.AreaNames.Any(q => q.EqualsNoCase(areaName))));
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<LayoutConfigurationItem> Items
        {
            get
            {
                // Recovers the items from the Tag set in the constructor, skipping any property
                // whose Tag is not an item.
                return from p in Properties.Cast<PropertySpec>()
                    where p.Tag is LayoutConfigurationItem
                    select p.Tag as LayoutConfigurationItem;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LayoutConfigurationCategory Category { get; }

        public override LayoutConfigurationItem GetItemByUniqueID(string uniqueID)
        {
            return Category.GetItemByUniqueID(uniqueID);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Layout Layout
        {
            get { return Category.Layout; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Ref<LayoutVariant> Variant { get; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Hashtable Data
        {
            // The table is created on first access, so this property never returns null.
            get { return _dataHashtable ?? (_dataHashtable = new Hashtable()); }
        }

        private static bool doesMatchFilter([NotNull] string name, [NotNull] string filter)
        {
            return name.ContainsNoCase(filter);
        }

        protected override void OnGetValue([NotNull] PropertySpecEventArgs e)
        {
            // The base call runs first, and then its value is replaced by the one read from the
            // variant.
            base.OnGetValue(e);
            e.Value = doGetValue(e.Property);
        }

        private object doGetValue([JetBrains.Annotations.NotNull] PropertySpec e)
        {
            var userItem = getUserItemByPropertySpec(e);
            var uniqueIDAttribute =
                LayoutConfigurationItemUniqueIDAttribute.GetAttribute(
                    new AttributeCollection(e.Attributes));
            // The item is looked up in the whole layout configuration, not just this category, and
            // links are not resolved.
            var layoutItem = Layout.Configuration.GetItemByUniqueID(uniqueIDAttribute.UniqueID, false);

            // When the item is not found, the raw stored value is returned. Otherwise the stored
            // value is turned into its list-entry name, and no stored value gives null.
            if (layoutItem == null)
                return userItem?.Value;

            return (userItem == null)
                ? null
                : layoutItem.TranslateListEntryFromValueToName(userItem.Value);
        }

        protected override void OnSetValue([NotNull] PropertySpecEventArgs e)
        {
            base.OnSetValue(e);

            var uniqueIDAttribute =
                LayoutConfigurationItemUniqueIDAttribute.GetAttribute(
                    new AttributeCollection(e.Property.Attributes));
            // The same attribute lookup as in doGetValue finds the item that the edited row
            // belongs to.
            var layoutItem =
                Layout.Configuration.GetItemByUniqueID(uniqueIDAttribute.UniqueID, false);

            var userItem = getUserItemByPropertySpec(e.Property);
                               // user specific

            var v = ConvertHelper.ToString(layoutItem.TranslateListEntryFromNameToValue(e.Value));

            // The grid value is turned back from a list-entry name into its stored form and then
            // into a string. An empty or whitespace-only result throws an exception naming the
            // field, unless the item allows empty values.
            if (string.IsNullOrWhiteSpace(v) && (!layoutItem.CanBeEmpty))
                throw new Exception($"Wert für Feld „{layoutItem.Name}“ darf nicht leer sein.");

            userItem.Value            = v;
            // The value counts as manually modified only when the item's calculated visibility is
            // not None.
            userItem.ManuallyModified = layoutItem.GetCalculatedVisibility() != LayoutElementVisibility.None;

            // The variant is notified of the single changed item only after the value has been
            // stored.
            Variant.Value.NotifyValueChanged(new List<LayoutConfigurationItem> {layoutItem});
        }

        private LayoutVariantValue getUserItemByPropertySpec(PropertySpec spec)
        {
            var attributes        = new AttributeCollection(spec.Attributes);
            var uniqueIDAttribute = LayoutConfigurationItemUniqueIDAttribute.GetAttribute(attributes);
            // The first lookup uses the ID carried by the attribute that the constructor added.
            var layoutItem        = Layout.Configuration.GetItemByUniqueID(uniqueIDAttribute.UniqueID, false);

            // If that lookup fails, the configuration's items of every visibility are searched,
            // comparing each item's unique ID with the spec's Unique value.
            if (layoutItem == null) {
                var items    = new List<LayoutConfigurationItem>(
                    Category.Configuration.GetAllItems(LayoutElementVisibility.All, false));
                layoutItem = items.Find((LayoutConfigurationItem x) =>
                    {
                        return spec.Unique == x.UniqueID;
                    });
            }


            var itemGetValueInfo = new LayoutVariantGetValueInfo
            {
                ItemUniqueID = layoutItem.UniqueID,
                Layout       = Layout
            };

            // When no variant is loaded, this returns null.
            return Variant.Value?.GetValue(itemGetValueInfo);
        }
    }
}
