/*
 * Moves an image selection between a StringObjectDictionary field and an ImageSelectModel, and
 * deletes image assets once they are unused. GetModel reads the field into a new model. PutModel
 * trims the model in place and then writes its ID back under the same field name, so the two form
 * a round trip. DeleteModel looks the asset up through the project's asset manager and removes it
 * only when the usage check allows.
 */
using System.Collections.Generic;
using System.Diagnostics;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Standards.ImageSelect;

public static class ImageSelectController
{
	public static ImageSelectModel GetModel(
		StringObjectDictionary values, string fieldName)
	{
		var model = new ImageSelectModel();

		//
		// ImageObjectID
		//

		model.ImageObjectID = ConvertHelper.ToString(values[fieldName]) ?? string.Empty;

		return model;
	}

	public static void DeleteModel(string imageObjectID, WebProject webProject, Cancelable cancelable)
	{		
		var asset = webProject.AssetManager.GetImageAssetByObjectIDLazy(imageObjectID);
	
		if (asset != null)
		{
			if (!asset.IsNotDeletable)
			{
				// Usages are looked up only for deletable assets, and the progress callback
				// discards its text. A null result or a list with at most one usage lets the asset
				// be deleted; two or more usages keep it.
				var usages = ImageAssetUsageDeterminationController.GetUsages(
					new List<WebImageAsset> { asset },
					cancelable,
					(text) => { },
					false);

				//
				// Only remove image from disk if it is not used anywhere
				//
				if (usages == null || usages.Length <= 1)
				{
					asset.Delete();
				}
			}
		}
	}

	public static void PutModel(
		StringObjectDictionary values, string fieldName, ImageSelectModel model)
	{
		doPutModel(values, fieldName, model, onlyIfNonExisting: false);
	}

	private static void doPutModel(
		StringObjectDictionary values, string fieldName, ImageSelectModel model, bool onlyIfNonExisting)
	{
		Debug.Assert(null != values);
		Debug.Assert(null != model);

		// Trimming changes the caller's own model object before its ID is stored.
		model.TrimAll();

		//
		// ImageObjectID
		//

		assignValue(values, fieldName, model.ImageObjectID, onlyIfNonExisting);
	}

	private static void assignValue(
		StringObjectDictionary values, string key, string value, bool onlyIfNonExisting)
	{
		// PutModel always passes false, so the value overwrites the key. The TryAdd path would
		// leave an existing key untouched.
		if (onlyIfNonExisting)
		{
			values.TryAdd(key, value);
		}
		else
		{
			values[key] = value;
		}
	}
}
