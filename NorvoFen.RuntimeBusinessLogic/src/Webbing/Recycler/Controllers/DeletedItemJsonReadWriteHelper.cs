/*
 * Reads and writes the JSON description of one deleted item, stored as a fixed-name file inside
 * that item's own folder. On reading, the deserialized model is given the folder it came from,
 * because that folder is ignored by the serializer and later code deletes entries through it. A
 * missing file is logged as a warning and then either thrown or reported as null, depending on the
 * caller's flag. Writing likewise sets the folder on the model before serializing it.
 */
using System.IO;

using Newtonsoft.Json;

using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Models;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers;

public static class DeletedItemJsonReadWriteHelper
{
	/// <summary>
	/// Each deleted item's folder holds exactly one file with this name, so the folder alone is
	/// enough to find its data.
	/// </summary>
	private const string JsonFileName = "recycler-info.json";

	public static RecyclerDeletedItemModel ReadModelFromFolder(DirectoryInfo folder, bool throwOnError)
	{
		var jsonFile = folder.CombineFile(JsonFileName);

		if (jsonFile.Exists)
		{
			// Starts as null so the method returns null when the JSON deserializes to no object.
			RecyclerDeletedItemModel model = null;

			var json = jsonFile.ReadAllText();

			JsonReadProtector.Protect(
				jsonFile,
				json,
				() =>
				{
					// Deserializing the literal JSON null yields a null model, which the check
					// below allows for.
					model = JsonConvert.DeserializeObject<RecyclerDeletedItemModel>(json);
					if (model != null)
					{
						model.LoadedFromFolder = folder;
					}
				});

			return model;
		}

		// Reached only when the file is missing; the folder, file name and full path are attached
		// as data so the warning log shows where the lookup failed.
		var ex =
			new ZpRuntimeBusinessLogicException(
				"Informationen über gelöschtes Element können nicht gelesen werden, weil die Datei 'recycler-info.json' nicht gefunden wurde.");

		ex.
			SetData("JSON folder path", jsonFile.Directory.FullName).
			SetData("JSON file name", JsonFileName).
			SetData("JSON file path", jsonFile.FullName);

		ex.LogWarn();

		// Listing callers pass false so one broken folder is skipped rather than breaking the
		// whole list.
		if (!throwOnError)
		{
			return null;
		}

		throw ex;
	}

	public static void WriteModelToFolder(DirectoryInfo folder, RecyclerDeletedItemModel model)
	{
		// Set before serializing; the property is excluded from the JSON, so this only updates the
		// in-memory model.
		model.LoadedFromFolder = folder;

		var jsonFile = folder.CheckCreate().CombineFile(JsonFileName);
		var json = JsonConvert.SerializeObject(model);
		jsonFile.WriteAllText(json);
	}
}
