/*
 * Reads page content from a web project's database in a raw form. Paragraph rows are grouped by
 * page, by area and by an explicit container-start flag. Each group carries a container built from
 * the prefixed keys in the DynamicSettings XML of its first row. GetAllContainers and
 * GetContainerIDFromParagraphID query containers directly. StoreFieldValues serializes a value
 * dictionary into a fields XML string.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper
{
    using System.Data;
    using System.Xml;

    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Caching;
    using Ralvenor.VoyagerLibrary.Common;

    using NorvoFen.CommonInterfaces;
    using NorvoFen.RuntimeBase.Sys;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
    using System.Collections.Generic;
    using System.Linq;
    using ZetaLongPaths;
    using MoreLinq;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

    internal static class WebContainerHelper
    {
        /// <summary>
        /// Keys in a paragraph's DynamicSettings that start with this prefix, compared without
        /// case, are copied into RawContainer.Values with the prefix removed. For example,
        /// "webContainer.values.title" becomes "title".
        /// </summary>
        private const string ContainerValuesPrefixKey = "webContainer.values.";

        /// <summary>
        /// Keys with this prefix follow the same scheme and go into RawContainer.DynamicSettings.
        /// </summary>
        private const string ContainerDynamicSettingsPrefixKey = "webContainer.dynamicSettings.";

        public static WebContainerCollection GetAllContainers(WebProject project)
        {
            // Rows are ordered by OrderPosition with ID as the tie-breaker, so containers with
            // equal positions still come back in a fixed order.
            DataTable containerTable = project.DataQuerier.ExecuteTable(
                @"SELECT *
                FROM [Container]
                ORDER BY [OrderPosition], [ID]",
                project.DataQuerier.CreateParameterCollection(),
                new DataCacheInformation("Container"));

            // An absent table yields an empty collection rather than null.
            if (containerTable == null)
            {
                return new WebContainerCollection();
            }

            var wcc = new WebContainerCollection();
            foreach (DataRow row in containerTable.Rows)
            {
                WebContainer w = new WebContainer(project);
                w.Load(row);
                wcc.Add(w);
            }

            return wcc;
        }

        public static int GetContainerIDFromParagraphID(WebProject webProject, int paragraphID)
        {
            return webProject.DataQuerier.ExecuteValue(
                $@"SELECT [ContainerID] 
                FROM [Paragraph] 
                WHERE [ID] = {paragraphID}",
                new DataCacheInformation("Paragraph")).ToInt32();
        }

        /// <summary>
        /// Builds a container from a paragraph row, not from a Container row. It reads the row's
        /// DynamicSettings XML and keeps only the two prefixed key groups. Keys matching neither
        /// prefix are dropped. Both target dictionaries are created here, so they are empty rather
        /// than null when no key matches.
        /// </summary>
        public static RawContainer Load(DataRow row)
        {
            string xmlDynamicSettings;
            DBHelper.ReadField(out xmlDynamicSettings, row["DynamicSettings"]);

            StringStringDictionary rawDynamicSettings
                = WebEntityBase.LoadDynamicSettings(xmlDynamicSettings, null);

            var loadedContainer = new RawContainer();

            var values = new StringObjectDictionary();
            rawDynamicSettings.Keys
                .Where(k => k.StartsWithNoCase(ContainerValuesPrefixKey))
                .ForEach(k => values[k.Substring(ContainerValuesPrefixKey.Length)] = rawDynamicSettings[k]);

            loadedContainer.Values = values;

            var dynamicSettings = new StringStringDictionary();
            rawDynamicSettings.Keys
                .Where(k => k.StartsWithNoCase(ContainerDynamicSettingsPrefixKey))
                .ForEach(k => dynamicSettings[k.Substring(ContainerDynamicSettingsPrefixKey.Length)] = rawDynamicSettings[k]);

            loadedContainer.DynamicSettings = dynamicSettings;

            return loadedContainer;
        }

        public static StringStringDictionary LoadParagraphDynamicSettings(DataRow row)
        {
            string xmlDynamicSettings;
            DBHelper.ReadField(out xmlDynamicSettings, row["DynamicSettings"]);

            return WebEntityBase.LoadDynamicSettings(xmlDynamicSettings, null);
        }

        public static List<Group> GetGroups(WebProject webProject)
        {
            // The sort order is what makes the grouping work. All paragraphs of one page and area
            // sit next to each other in display order, so a single pass can cut groups at the
            // boundaries.
            var paragraphs = webProject.DataQuerier.ExecuteTable(
                @"SELECT * 
                    FROM [Paragraph] 
                    ORDER BY [PageID], [AreaName], [OrderPosition], [ID]",
                new DataCacheInformation("Paragraph"));

            List<Group> result = new List<Group>();
            Group lastGroup = null;

            foreach (DataRow row in paragraphs.Rows)
            {
                var dynamicSettings = WebContainerHelper.LoadParagraphDynamicSettings(row);
                int pageID = row["PageID"].ToInt32();
                string areaName = ConvertHelper.ToString(row["AreaName"]);

                bool containerStart = dynamicSettings["newContainerStart"].ToBoolean();

                // A container is parsed for every row but kept only when that row opens a new
                // group. Later rows in the group do not change it.
                var container = Load(row);

                // A new group starts on the first row, on a row flagged newContainerStart, or when
                // the page or area differs from the current group. Example: rows (page 1, main),
                // (page 1, main, flagged) and (page 1, side) give three groups of one paragraph
                // each. The area comparison is case-sensitive.
                if (lastGroup == null || containerStart || lastGroup.PageID != pageID || lastGroup.AreaName != areaName)
                {
                    // A finished group is added only when the next one replaces it, so the last
                    // group needs the add after the loop.
                    if (lastGroup != null)
                    {
                        result.Add(lastGroup);
                    }

                    lastGroup = new Group
                    {
                        PageID = pageID,
                        AreaName = areaName,
                        ContainerStart = true,
                        Container = container ?? new RawContainer { }
                    };
                }

                lastGroup.Paragraphs.Add(new RawParagraph
                {
                    DynamicSettings = dynamicSettings,
                    Row = row
                });
            }

            if (lastGroup != null)
            {
                result.Add(lastGroup);
            }

            return result;
        }

        /// <summary>
        /// Produces &lt;fields&gt; holding one &lt;field name="key"&gt; element per entry, with the
        /// value in a CDATA section. Entries with a null or empty key are skipped. Each value is
        /// converted to text with ConvertHelper.ToString before it goes through
        /// CheckEscapeForNestedCDataSection.
        /// </summary>
        public static string StoreFieldValues(StringObjectDictionary values)
        {
            XmlDocument xmlDoc = XmlHelper.CreateDocument();

            XmlElement xmlFields = xmlDoc.CreateElement("fields");
            xmlDoc.AppendChild(xmlFields);

            foreach (var key in values.Keys)
            {
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                var xmlField = xmlDoc.CreateElement("field");
                xmlField.SetAttribute("name", key);

                xmlField.AppendChild(xmlDoc.CreateCDataSection(
                    ConvertHelper.ToString(values[key]).CheckEscapeForNestedCDataSection()));

                xmlFields.AppendChild(xmlField);
            }

            return xmlDoc.OuterXml;
        }

        public sealed class RawContainer
        {
            public StringObjectDictionary Values { get; set; }

            public StringStringDictionary DynamicSettings { get; set; }
        }

        public sealed class RawParagraph
        {
            public StringStringDictionary DynamicSettings { get; set; }

            public DataRow Row { get; set; }
        }

        public sealed class Group
        {
            public int ID { get; set; }

            public int PageID { get; set; }

            public string AreaName { get; set; }

            public bool ContainerStart { get; set; }

            public RawContainer Container { get; set; }

            /// <summary>
            /// The list is created with the group, so Paragraphs is never null, and rows are
            /// appended in query order.
            /// </summary>
            public List<RawParagraph> Paragraphs { get; } = new List<RawParagraph>();
        }
    }
}
