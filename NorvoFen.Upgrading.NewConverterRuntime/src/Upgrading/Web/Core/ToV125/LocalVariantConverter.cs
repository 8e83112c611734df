/*
 * Converts a project's legacy variant XML file into the variants folder of its local layout.
 * Convert locates the file, and doConvert then finds the layout folder that holds
 * meta\configuration.xml and calls PublicPerformUpdateToVersion225. doConvert also passes the
 * variants converter a value callback that copies referenced images into the variant's assets.
 * Afterwards the source file goes to the recycle bin and a trailing .xml is cut from the stored
 * variant name.
 */
using System;
using VariantsConverter = NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion.VariantsConverter;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.MainConverter.Upgrading.Main;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125
{
	internal sealed class LocalVariantConverter
	{
		private readonly WebProject _webProject;

		public LocalVariantConverter(WebProject webProject)
		{
			_webProject = webProject;
		}

		/// <summary>
		/// Returns false when no variant file is found; otherwise returns the variants converter's
		/// result.
		/// </summary>
		public bool Convert()
		{
			var sourceVariantFile = tryVariantGetFilePath();
			if (sourceVariantFile == null)
			{
				return false;
			}
			if (sourceVariantFile.Exists == false)
			{
				return false;
			}

			var ok = doConvert(sourceVariantFile);
			return ok;

		}

		private ZlpFileInfo tryVariantGetFilePath()
		{
			if (string.IsNullOrEmpty(_webProject.SettingsLayout.LayoutFolderName))
			{
				return null;
			}
			var variantname = _webProject.SettingsLayout.VariantFolderName;

			if (string.IsNullOrEmpty(variantname))
			{
				return null;
			}

			if (variantname.EndsWithNoCase(".xml"))
			{
				variantname = variantname.Substring(0, variantname.Length - ".xml".Length);
			}

			// For example, VariantFolderName "Blue.xml" with layout "Classic" is looked for first
			// as Classic/variants/Blue.xml in the local layouts folder, then as
			// variants/Classic/Blue.xml in the project base folder.
			var variantFolderPath = _webProject.SettingsGeneral.LocalLayoutsFolder.CombineFile(_webProject.SettingsLayout.LayoutFolderName, "variants", variantname + ".xml");
			if (variantFolderPath.Exists)
			{
				return variantFolderPath;
			}

			variantFolderPath = _webProject.BaseFolderPath.CombineFile("variants", _webProject.SettingsLayout.LayoutFolderName, variantname + ".xml");
			if (variantFolderPath.Exists == false)
			{
				return null;
			}
			return variantFolderPath;
		}

		private ZlpDirectoryInfo tryGetLayoutFolderPath()
		{
			var layoutFolderName = _webProject.SettingsLayout.LayoutFolderName;
			if (string.IsNullOrEmpty(layoutFolderName))
			{
				return null;
			}

			var sourceLayoutFolderPath = _webProject.SettingsGeneral.LocalLayoutsFolder.CombineDirectory(_webProject.SettingsLayout.LayoutFolderName);
			if (sourceLayoutFolderPath.Exists)
			{
				return sourceLayoutFolderPath;
			}
			sourceLayoutFolderPath = FolderStorageHelper.LegacyPackagingBaseFolderPath.CombineDirectory("layouts", _webProject.SettingsLayout.LayoutFolderName);
			if (sourceLayoutFolderPath.Exists)
			{
				return sourceLayoutFolderPath;
			}

			// When neither folder exists but the project still resolves a layout, returning null
			// makes doConvert skip conversion; only when no layout resolves at all does this
			// throw.
			var layout = _webProject.GetLayout(false);
			if (layout != null)
			{
				return null;
			}

			throw new Exception($"Ordner für Layout '{layoutFolderName}' kann nicht ermittelt werden.");
		}

		private bool doConvert(ZlpFileInfo filePath)
		{
			var sourceLayoutFolderPath = tryGetLayoutFolderPath();
			if (sourceLayoutFolderPath == null)
			{
				return false;
			}

			var variantDestinationFolderPath = getDestinationParentFolderPath();

			// Called before the variant file is converted.
			WebProjectUpgradeConverter.PublicPerformUpdateToVersion225(_webProject);

			var ok = VariantsConverter.ConvertOneFile(filePath.FullName, variantDestinationFolderPath.FullName, sourceLayoutFolderPath.CombineFile("meta\\configuration.xml").FullName, value =>
			{
				if (value == null)
				{
					return null;
				}
				var val = value.ToString();
				if (string.IsNullOrEmpty(val) || (val.StartsWithNoCase("oid://image/") == false))
				{
					return value;
				}

				var image = _webProject.AssetManager.GetImageAssetByObjectIDLazy(val);
				if (image == null)
				{
					return value;
				}

				var imagePath = new ZlpFileInfo(image.GetFilePath(ImageFileVersion.Original));
				if (imagePath.Exists == false)
				{
					return value;
				}

				var tempDestImage = variantDestinationFolderPath.CombineFile("assets", imagePath.Name);
				tempDestImage.Directory.Create();
				imagePath.CopyTo(tempDestImage, true);

				return "../assets/" + tempDestImage.Name;
			});

			// Moved to the recycle bin whatever ok holds, so a failed conversion also removes the
			// source file from its place.
			if (filePath.Exists)
			{
				filePath.MoveToRecycleBin();
			}

			var oldVariantName = _webProject.SettingsLayout.VariantFolderName;

			if (oldVariantName.EndsWithNoCase(".xml"))
			{
				// was in V1.1 not cleared!
				var newVariantName = oldVariantName.Substring(0, oldVariantName.Length - ".xml".Length);
				_webProject.SettingsLayout.VariantFolderName = newVariantName;
				_webProject.SettingsLayout.Store();
			}

			return ok;
		}

		/// <summary>
		/// Creates LocalLayoutsFolder/&lt;layout&gt;/variants if it is missing and returns it as
		/// the converter's output folder.
		/// </summary>
		private ZlpDirectoryInfo getDestinationParentFolderPath()
		{
			var variantConvDestinationFolderPath = _webProject.SettingsGeneral.LocalLayoutsFolder.CombineDirectory(_webProject.SettingsLayout.LayoutFolderName, "variants");
			variantConvDestinationFolderPath.Create();
			return variantConvDestinationFolderPath;
		}
	}
}
