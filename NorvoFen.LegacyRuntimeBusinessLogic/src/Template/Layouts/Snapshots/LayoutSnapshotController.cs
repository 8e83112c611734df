using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Imaging;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots
{
	/// <summary>
	/// Writes and reads a layout's variants: an XML file whose root holds the variant's name, colours and
	/// preview image, and one item element a configuration item with the user value. Files beside the
	/// variant, in a folder named like it, overwrite the layout's files when the variant is applied.
	/// </summary>
	public sealed class LayoutSnapshotController
	{
		private readonly Layout _layout;

		public LayoutSnapshotController(Layout layout)
		{
			_layout = layout;
		}

		/// <summary>
		/// Makes sure the layout has its standard variant (the current values) and returns it.
		/// </summary>
		public void CheckCreateDefaultVariant(out bool created, out LayoutSnapshot variant)
		{
			var filePath = new ZlpFileInfo(ZlpPathHelper.Combine(_layout.VariantsFolderPath.FullName, LayoutSnapshot.StandardName));
			created = !filePath.Exists;
			if (created)
			{
				writeVariant(filePath, ZlpPathHelper.GetFileNameWithoutExtension(LayoutSnapshot.StandardName),
					_layout.Configuration.GuiColor, _layout.Configuration.GuiColor, _layout.Configuration.PreviewLargeImageFilePath, false, false);
			}

			variant = new LayoutSnapshot(filePath);
		}

		/// <summary>
		/// Stores the layout's current values as a variant of the web project and returns the file.
		/// </summary>
		public ZlpFileInfo CreateVariantSnapShot(WebProject webProject, string name, Color guiColor, Color color,
			ZlpFileInfo previewImageFilePath, bool isManufacturerInstallation, bool isAutomatic)
		{
			var folderPath = new ZlpDirectoryInfo(ZlpPathHelper.Combine(webProject.SettingsGeneral.LocalVariantsFolder.FullName, _layout.FolderNameIntelligent));
			if (!folderPath.Exists) folderPath.Create();

			var fileName = string.Concat(Path.GetInvalidFileNameChars().Aggregate(name, (current, c) => current.Replace(c, '_')), ".xml");
			var filePath = ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo(fileName), folderPath, fileName);
			writeVariant(filePath, name, guiColor, color, previewImageFilePath, isManufacturerInstallation, isAutomatic);
			return filePath;
		}

		/// <summary>
		/// Copies the files that belong to the variant over the layout's files.
		/// </summary>
		public void OverwriteLayoutWithSnapShot(LayoutSnapshot variant)
		{
			var filesFolderPath = ZlpPathHelper.Combine(variant.VariantXmlFilePath.DirectoryName, variant.VariantXmlFilePath.NameWithoutExtension);
			if (!Directory.Exists(filesFolderPath)) return;

			foreach (var sourceFilePath in Directory.GetFiles(filesFolderPath, "*", SearchOption.AllDirectories))
			{
				var destinationFilePath = ZlpPathHelper.Combine(_layout.BaseFolderPath.FullName, sourceFilePath.Substring(filesFolderPath.Length).TrimStart('\\', '/'));
				Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath));
				File.Copy(sourceFilePath, destinationFilePath, true);
			}
		}

		/// <summary>
		/// Sets the layout's user values to the values of the variant file and stores them.
		/// </summary>
		public void LoadVariantSnapShotValues(string variantXmlFilePath)
		{
			var document = new XmlDocument();
			document.Load(variantXmlFilePath);

			var itemNodes = document.SelectNodes("variant/item");
			if (itemNodes != null)
			{
				foreach (XmlElement itemNode in itemNodes)
				{
					var configurationItem = _layout.Configuration.GetItemByUniqueID(itemNode.GetAttribute("uniqueID"), false);
					if (configurationItem == null) continue;

					var userItem = _layout.UserItemDefinitions[configurationItem];
					userItem.Value = itemNode.InnerText;
					userItem.ManuallyModified = string.Equals(itemNode.GetAttribute("manuallyModified"), bool.TrueString, StringComparison.OrdinalIgnoreCase);
				}
			}

			_layout.UserItemDefinitions.Store();
		}

		private void writeVariant(ZlpFileInfo filePath, string name, Color guiColor, Color color,
			ZlpFileInfo previewImageFilePath, bool isManufacturerInstallation, bool isAutomatic)
		{
			var document = new XmlDocument();
			var root = document.CreateElement("variant");
			document.AppendChild(root);
			root.SetAttribute("name", name);
			root.SetAttribute("automatic", isAutomatic ? "true" : "false");
			root.SetAttribute("manufacturer", isManufacturerInstallation ? "true" : "false");
			root.SetAttribute("guiColor", ImageEditingColorHelper.ConvertColorToHtmlColor(guiColor));
			root.SetAttribute("color", ImageEditingColorHelper.ConvertColorToHtmlColor(color));
			if (previewImageFilePath != null) root.SetAttribute("previewImage", previewImageFilePath.Name);

			_layout.UserItemDefinitions.FillMissingUserItemDefinitionsWithDefaultValues();
			foreach (var userItem in _layout.UserItemDefinitions)
			{
				var itemNode = document.CreateElement("item");
				itemNode.SetAttribute("uniqueID", userItem.ItemUniqueID);
				itemNode.SetAttribute("manuallyModified", userItem.ManuallyModified.ToString());
				itemNode.InnerText = Convert.ToString(userItem.Value, CultureInfo.InvariantCulture);
				root.AppendChild(itemNode);
			}

			filePath.Directory.Create();
			document.Save(filePath.FullName);
		}
	}
}
