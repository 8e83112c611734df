/*
 * Reads a layout's logo for a variant and copies new logo images into a variant's assets folder.
 * GetLogo resolves the logo item, the file name stored in the variant, and a width and height read
 * from two other layout items that the logo item names. It returns null when the item, the stored
 * value or the file is missing.
 */
using System.IO;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Layouts.Stocks;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Logo;

public static class LayoutLogoController
{
	public const string LogoUniqueID = "logo";

	public static LayoutLogoModel GetLogo(Layout layout, LayoutVariant variant, string logoUniqueID = "logo")
	{
		LayoutConfigurationItem layoutConfigurationItem = LayoutReadWriteImageHelper.DetectItem(layout, logoUniqueID, false);
		if (layoutConfigurationItem == null)
		{
			return null;
		}

		LayoutLogoModel layoutLogoModel = new LayoutLogoModel();
		// A null variant, or a variant with no value for this item, yields null text and so no
		// logo.
		string text = variant?.GetValue(new LayoutVariantGetValueInfo
		{
			ItemUniqueID = layoutConfigurationItem.UniqueID,
			Layout = layout
		})?.Value;
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}

		FileInfo fileInfo = ZspPathHelper.CombineFile(variant.AssetsFolderPath.FullName, LayoutStockImageHelper.ParseFileNameFromRelativeFilePath(text));
		if (!fileInfo.Exists)
		{
			return null;
		}

		layoutLogoModel.FilePath = fileInfo;
		// The logo item stores the IDs of the layout items that hold its width and height, not the
		// sizes themselves.
		string additionalPropertyByName = layoutConfigurationItem.GetAdditionalPropertyByName("widthUniqueID");
		string additionalPropertyByName2 = layoutConfigurationItem.GetAdditionalPropertyByName("heightUniqueID");
		layoutLogoModel.Width = ConvertHelper.ToInt32(new LayoutItemReadWriterHelperController(layout, variant).GetItemFromLayout(additionalPropertyByName));
		layoutLogoModel.Height = ConvertHelper.ToInt32(new LayoutItemReadWriterHelperController(layout, variant).GetItemFromLayout(additionalPropertyByName2));
		return layoutLogoModel;
	}

	public static string DoCopyImage(Layout layout, LayoutVariant variant, string sourceFilePathToImportFrom,
		string suggestedFileNameWithoutExtentions)
	{
		string extension = ZspPathHelper.GetExtension(sourceFilePathToImportFrom);
		// The source extension is kept: suggested name "logo" with source "x.png" gives
		// "logo.png". That name is then cleaned into a valid file name that may also contain '-'.
		string fileName = suggestedFileNameWithoutExtentions + extension;
		string text = ZspPathHelper.Combine(variant.AssetsFolderPath.FullName,
			ProducerStringHelper.MakeValidFileName(fileName, new ValidFileOrFolderNameParameters
			{
				AdditionalValidChars = new char[] { '-' }
			}));
		ZspSafeFileOperations.SafeCopyFile(sourceFilePathToImportFrom, text, true);
		LayoutStockImage layoutStockImage = new LayoutStockImage(new FileInfo(text));
		return layoutStockImage.RelativeFilePath;
	}
}
