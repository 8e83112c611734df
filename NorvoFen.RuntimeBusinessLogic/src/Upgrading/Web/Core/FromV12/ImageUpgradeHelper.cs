/*
 * Fills in missing file names and paths of one image asset in five steps, each of which changes
 * only a field that is still empty. The Foundation path comes from the lastImportedFilepath
 * attribute in the Settings XML, and the WorkingCopy file name comes from the Value column. The
 * Original file is a copy of the working file under a new random name. The ContentCopy and
 * WorkingCopy visual output names come from OutputFileName or from earlier results. Later steps
 * read what earlier ones set, so the order matters, and the asset is stored once at the end only
 * if a step changed it.
 */
#region Using Directives

using System;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	internal sealed class ImageUpgradeHelper
	{
		// Fields
		private readonly Cancelable _cancelable;
		private readonly WebImageAsset _imageAsset;

		// Methods
		public ImageUpgradeHelper(WebImageAsset imageAsset, Cancelable cancelable)
		{
			_imageAsset = imageAsset;
			_cancelable = cancelable;
		}

		public void EnsureImagePrepared()
		{
			bool doStore = false;

			// Store runs only at the end, so a cancel here or at a later check leaves earlier
			// in-memory changes unstored. A file already copied in the Original step stays on
			// disk.
			CancelHelper.CheckThrowCancel(_cancelable);

			if (_imageAsset.GetFilePath(ImageFileVersion.Foundation).IsEmpty())
			{
				string unparsedSettings = _imageAsset.GetRawRowValue("Settings") as string;
				if (!String.IsNullOrEmpty(unparsedSettings))
				{
					var doc = new XmlDocument();
					// Invalid XML characters are stripped first so that LoadXml can parse the raw
					// settings text. The path is read from the base element under /root.
					doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(unparsedSettings));
					XmlNode docRoot = doc.SelectSingleNode("/root");
					if (docRoot != null)
					{
						XmlNode docRootBase = docRoot.SelectSingleNode("base");
						if (docRootBase != null && docRootBase.Attributes != null)
						{
							string filePath;
							XmlHelper.ReadAttribute(out filePath, docRootBase.Attributes["lastImportedFilepath"]);
							_imageAsset.SetFilePath(ImageFileVersion.Foundation, filePath);
							doStore = true;
						}
					}
				}
			}

			CancelHelper.CheckThrowCancel(_cancelable);

			if (_imageAsset.GetFileName(ImageFileVersion.WorkingCopy).IsEmpty())
			{
				string theValue = _imageAsset.GetRawRowValue("Value") as string;
				if (!String.IsNullOrEmpty(theValue))
				{
					_imageAsset.SetFileName(ImageFileVersion.WorkingCopy, theValue);
					doStore = true;
				}
			}

			CancelHelper.CheckThrowCancel(_cancelable);

			// This step depends on the WorkingCopy name set above. The copy is named with a GUID
			// in "N" format (32 hex digits, no hyphens) plus the working file's extension, e.g.
			// photo.jpg gives <32 hex digits>.jpg. The Original path is looked up after that name
			// is set, so the copy goes to the new file, overwriting any existing one.
			if (_imageAsset.GetFileName(ImageFileVersion.Original).IsEmpty())
			{
				string filePath = _imageAsset.GetFilePath(ImageFileVersion.WorkingCopy);
				if (filePath.SafeFileExists())
				{
					string newFileName = Guid.NewGuid().ToString("N") + ZlpPathHelper.GetExtension(filePath);
					_imageAsset.SetFileName(ImageFileVersion.Original, newFileName);
					string newFileNamePath = _imageAsset.GetFilePath(ImageFileVersion.Original);
					filePath.SafeCopyFile(newFileNamePath, true);
					doStore = true;
				}
			}

			CancelHelper.CheckThrowCancel(_cancelable);

			// OutputFileName from the row takes priority. Without it, the WorkingCopy file name is
			// used. Either value is passed through LookupUniqueVisualOutputFileName before it is
			// set.
			if (_imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy).IsEmpty())
			{
				string theOutputFileName = _imageAsset.GetRawRowValue("OutputFileName") as string;
				if (!String.IsNullOrEmpty(theOutputFileName))
				{
					_imageAsset.SetVisualOutputFileName(
						ImageFileVersion.ContentCopy,
						WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(_imageAsset, theOutputFileName));
					doStore = true;
				}
				else
				{
					theOutputFileName = _imageAsset.GetFileName(ImageFileVersion.WorkingCopy);
					if (!String.IsNullOrEmpty(theOutputFileName))
					{
						_imageAsset.SetVisualOutputFileName(
							ImageFileVersion.ContentCopy,
							WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(_imageAsset, theOutputFileName));
						doStore = true;
					}
				}
			}

			CancelHelper.CheckThrowCancel(_cancelable);

			// This step depends on the ContentCopy output name from the previous step. The
			// WorkingCopy name is formatted from it and then made unique in the same way.
			if (_imageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy).IsEmpty())
			{
				string theOutputFileName = _imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);
				if (!String.IsNullOrEmpty(theOutputFileName))
				{
					_imageAsset.SetVisualOutputFileName(
						ImageFileVersion.WorkingCopy,
						WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(_imageAsset,
							WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(theOutputFileName)));
					doStore = true;
				}
			}

			// Store runs at most once, and not at all when every field was already filled.
			if (doStore)
			{
				_imageAsset.Store();
			}
		}
	}
}
