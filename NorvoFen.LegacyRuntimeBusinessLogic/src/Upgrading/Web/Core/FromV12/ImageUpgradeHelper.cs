/*
 * Fills in the file slots of one image asset that are still empty, using raw values from the
 * asset's legacy row and files already on disk. EnsureImagePrepared runs five steps in a fixed
 * order and checks for cancellation before each. The steps cover the Foundation path, the
 * WorkingCopy file name, the Original file, the ContentCopy output name and the WorkingCopy output
 * name. Later steps read what earlier ones set, and each step is guarded so that a slot already
 * filled is not overwritten. The asset is stored once at the end, and only if some step changed
 * it.
 */
#region -using directives--------------------------------------------------------
using System;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
#endregion ---------------------------------------------------------------------

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    internal sealed class ImageUpgradeHelper
    {
        #region === Init's & Objs =======================================
        private readonly Cancelable _cancelable;
        private readonly LegacyRuntimeBusinessLogic.Webbing.Assets.Images.WebImageAsset _imageAsset;

        public ImageUpgradeHelper(
          LegacyRuntimeBusinessLogic.Webbing.Assets.Images.WebImageAsset imageAsset,
          Cancelable cancelable
          )
        {
            _imageAsset = imageAsset;
            _cancelable = cancelable;
        }
        #endregion ================================================================

        #region === Exposed Interfaces ==================================
        public void EnsureImagePrepared()
        {
            // Records whether any step changed the asset, so an asset that needs no change is not
            // stored.
            var hasChanged = false;

            CancelHelper.CheckThrowCancel(_cancelable, null);
            #region IF EMPTY: ImageFileVersion.Foundation
            {
                if (string.IsNullOrEmpty(_imageAsset.GetFilePath(ImageFileVersion.Foundation)))
                {
                    // The legacy Settings column holds XML, and only its /root/base element is
                    // read.
                    var rawContent = _imageAsset.GetRawRowValue("Settings", null) as string;
                    if (!string.IsNullOrEmpty(rawContent))
                    {
                        var doc = new XmlDocument();
                        // With no resolver, external references in the stored XML are not fetched
                        // while loading.
                        doc.XmlResolver = null;
                        // Invalid XML characters are stripped before parsing. Any other malformed
                        // XML makes LoadXml throw, which ends the method before anything is
                        // stored.
                        doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(rawContent));

                        var root = doc.SelectSingleNode("/root");
                        if (root != null)
                        {
                            var settingsNode = root.SelectSingleNode("base");
                            if (settingsNode != null && settingsNode.Attributes != null)
                            {
                                string val;
                                XmlHelper.ReadAttribute(out val, settingsNode.Attributes["lastImportedFilepath"]);

                                // The asset counts as changed as soon as the base element exists,
                                // whatever value ReadAttribute produced for lastImportedFilepath.
                                _imageAsset.SetFilePath(ImageFileVersion.Foundation, val);
                                hasChanged = true;
                            }
                        }
                    }
                }
            }
            #endregion

            CancelHelper.CheckThrowCancel(_cancelable, null);
            #region IF EMPTY: ImageFileVersion.WorkingCopy
            {
                if (string.IsNullOrEmpty(_imageAsset.GetFileName(ImageFileVersion.WorkingCopy)))
                {
                    // The legacy Value column supplies the working copy's file name.
                    var oldFileName = _imageAsset.GetRawRowValue("Value", null) as string;
                    if (!string.IsNullOrEmpty(oldFileName))
                    {
                        _imageAsset.SetFileName(ImageFileVersion.WorkingCopy, oldFileName);
                        hasChanged = true;
                    }
                }
            }
            #endregion

            CancelHelper.CheckThrowCancel(_cancelable, null);
            #region IF EMPTY: ImageFileVersion.Original
            {
                if (string.IsNullOrEmpty(_imageAsset.GetFileName(ImageFileVersion.Original)))
                {
                    // Hole WorkingCopy
                    var workingCopyfilePath = _imageAsset.GetFilePath(ImageFileVersion.WorkingCopy);
                    // This step runs after the WorkingCopy name step, so a name set there is in
                    // place when GetFilePath is asked here. With no working copy file on disk, the
                    // Original slot stays empty.
                    if (ZlpSafeFileOperations.SafeFileExists(workingCopyfilePath))
                    {
                        // create mangled name
                        var newFileName = Guid.NewGuid().ToString("N") + ZlpPathHelper.GetExtension(workingCopyfilePath);
                        // The name is set before GetFilePath below, so the copy target is built
                        // from this new name.
                        _imageAsset.SetFileName(ImageFileVersion.Original, newFileName);

                        // copy to mangled name
                        var originalFilePath = _imageAsset.GetFilePath(ImageFileVersion.Original);
                        // If cancellation happens after this copy, the copied file stays on disk
                        // while the new Original name is never stored.
                        ZlpSafeFileOperations.SafeCopyFile(workingCopyfilePath, originalFilePath, true);

                        hasChanged = true;
                    }
                }
            }
            #endregion

            CancelHelper.CheckThrowCancel(_cancelable, null);
            #region IF EMPTY: ImageFileVersion.ContentCopy
            {
                // The ContentCopy output name comes from the legacy OutputFileName column or, when
                // that is empty, from the WorkingCopy file name. Either way it passes through
                // LookupUniqueVisualOutputFileName before it is set.
                if (string.IsNullOrEmpty(_imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))
                {
                    var oldOutputFileName = _imageAsset.GetRawRowValue("OutputFileName", null) as string;
                    if (!string.IsNullOrEmpty(oldOutputFileName))
                    {
                        _imageAsset.SetVisualOutputFileName(
                          ImageFileVersion.ContentCopy,
                          WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(_imageAsset, oldOutputFileName)
                          );
                        hasChanged = true;
                    }
                    else
                    {
                        oldOutputFileName = _imageAsset.GetFileName(ImageFileVersion.WorkingCopy);
                        if (!string.IsNullOrEmpty(oldOutputFileName))
                        {
                            _imageAsset.SetVisualOutputFileName(
                              ImageFileVersion.ContentCopy,
                              WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(_imageAsset, oldOutputFileName)
                              );
                            hasChanged = true;
                        }
                    }
                }
            }
            #endregion

            CancelHelper.CheckThrowCancel(_cancelable, null);
            #region IF EMPTY: ImageFileVersion.WorkingCopy
            {
                // This step must follow the ContentCopy step, because its name is derived from the
                // ContentCopy output name set just above. If that name is still empty, this slot
                // stays empty too.
                if (string.IsNullOrEmpty(_imageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy)))
                {
                    var currentContentCopyFileName = _imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);
                    if (!string.IsNullOrEmpty(currentContentCopyFileName))
                    {
                        _imageAsset.SetVisualOutputFileName(
                          ImageFileVersion.WorkingCopy,
                          WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(_imageAsset, WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(currentContentCopyFileName))
                          );
                        hasChanged = true;
                    }
                }
            }
            #endregion

            if (hasChanged)
            {
                // A single Store covers all five steps. A cancellation earlier throws before this
                // point, so none of the in-memory changes are stored.
                _imageAsset.Store();
            }
        }
        #endregion ================================================================
    }
}
