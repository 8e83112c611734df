// Missing class of this part, written from its callers: takes a layout variant ("snapshot") of a layout's user item values and applies one back.
// A snapshot is one XML file: <variant name="…" automatic="true|false" color="#rrggbb" guiColor="#rrggbb"><item uniqueID="…" manuallyModified="…">value</item>…</variant>.
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots
{
    public class LayoutSnapshotController
    {
        private readonly Layout _layout;

        public LayoutSnapshotController(Layout layout)
        {
            _layout = layout;
        }

        /// <summary>
        /// Sets the layout's user item values to those of the snapshot and stores them; items the snapshot does not
        /// hold keep their values.
        /// </summary>
        public void OverwriteLayoutWithSnapShot(LayoutSnapshot snapshot)
        {
            applyValues(snapshot);
            _layout.UserItemDefinitions.Store();
        }

        /// <summary>
        /// Sets the layout's user item values (in memory) to those of the snapshot file.
        /// </summary>
        public void LoadVariantSnapShotValues(string variantXmlFilePath)
        {
            applyValues(new LayoutSnapshot(new ZlpFileInfo(variantXmlFilePath)));
        }

        private void applyValues(LayoutSnapshot snapshot)
        {
            var items = snapshot.Root?.SelectNodes(@"item");
            if (items == null)
                return;

            foreach (XmlElement item in items)
            {
                var uniqueID = item.GetAttribute(@"uniqueID");
                var definition = _layout.UserItemDefinitions.Find(d => string.Equals(d.ItemUniqueID, uniqueID, StringComparison.OrdinalIgnoreCase));
                if (definition == null)
                {
                    definition = new LayoutUserItemDefinition(uniqueID, null, false);
                    _layout.UserItemDefinitions.Add(definition);
                }
                definition.Value = item.InnerText;
                definition.ManuallyModified = string.Equals(item.GetAttribute(@"manuallyModified"), @"true", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Writes the layout's current user item values as a new snapshot into the project's variants folder of this
        /// layout and returns its file.
        /// </summary>
        public ZlpFileInfo CreateVariantSnapShot(WebProject webProject, string name, Color guiColor, Color color,
            ZlpFileInfo previewImageFilePath, bool isManufacturerInstallation, bool isAutomatic)
        {
            var folder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(webProject.SettingsGeneral.LocalVariantsFolder.FullName,
                _layout.FolderNameIntelligent)).CheckCreate();

            var document = new XmlDocument();
            var root = document.CreateElement(@"variant");
            document.AppendChild(root);
            root.SetAttribute(@"name", name);
            root.SetAttribute(@"automatic", isAutomatic ? @"true" : @"false");
            root.SetAttribute(@"color", ColorTranslator.ToHtml(color));
            root.SetAttribute(@"guiColor", ColorTranslator.ToHtml(guiColor));

            foreach (LayoutUserItemDefinition definition in _layout.UserItemDefinitions)
            {
                var item = document.CreateElement(@"item");
                item.SetAttribute(@"uniqueID", definition.ItemUniqueID);
                item.SetAttribute(@"manuallyModified", definition.ManuallyModified.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
                item.InnerText = Convert.ToString(definition.Value, CultureInfo.InvariantCulture) ?? string.Empty;
                root.AppendChild(item);
            }

            var file = new ZlpFileInfo(ZlpPathHelper.Combine(folder.FullName,
                DateTime.Now.ToString(@"yyyyMMddHHmmss", CultureInfo.InvariantCulture) + @"_" + Guid.NewGuid().ToString(@"N") + @".xml"));
            ZlpIOHelper.WriteAllText(file.FullName, document.OuterXml);
            if (previewImageFilePath != null && previewImageFilePath.Exists)
            {
                previewImageFilePath.CopyTo(ZlpPathHelper.ChangeExtension(file.FullName, previewImageFilePath.Extension), true);
            }
            return file;
        }
    }
}
