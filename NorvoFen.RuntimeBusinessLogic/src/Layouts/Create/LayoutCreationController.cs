/*
 * Creates a new layout for a project from the boilerplate layout and makes the project use it.
 * CreateLayout first picks a free folder name in the first layout folder of the requested scope
 * and copies the boilerplate content there. It then rewrites settings.name in layout.json, loads
 * the new layout to take its folder name and first variant, and stores those in the project's
 * layout settings. The returned result holds the folder actually created, whose name may differ
 * from the requested one.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Create;

using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

public static class LayoutCreationController
{
    public static LayoutCreationResult CreateLayout(LayoutCreationInformation info)
    {
        LayoutCreationResult ret = new();
        var boilerplateLayoutFolder = info.GlobalFolderEnvironment.FolderStorageManager.BoilerplateNewLayoutFolder;
        var project = info.Project;
        var s = new FolderScopeController(project.Context.GetFolderScopeSearchContext(project));
        // First throws if the scope yields no layout folder, and CheckCreate creates the chosen
        // folder on disk.
        var newLayoutFolder = new DirectoryInfo(makeValidFolderName(s.GetFolders(info.Scope, Scopes.FolderKind.Layouts).First().FullName, info.LayoutName)).CheckCreate();

        // The name may carry a "-1" to "-9" or GUID suffix added by makeValidFolderName.
        ret.LayoutName = newLayoutFolder.Name;
        ret.LayoutFolderPath = newLayoutFolder;

        LayoutCloneController.CopyFolderContent(boilerplateLayoutFolder, newLayoutFolder, info.Cancelable);

        var layotJsonFilePath = newLayoutFolder.CombineFile("layout.json");
        // Uses info.LayoutName, not the sanitized folder name, so the name inside layout.json
        // keeps the requested spelling.
        adjustLayoutJsonContentName(layotJsonFilePath, info.LayoutName);
        var newLayout = getLayout(newLayoutFolder);
        project.SettingsLayout.LayoutFolderName = newLayout.FolderNameIntelligent;
        var firstVariant = newLayout.GetFirstVariant();
        // A layout without variants stores a null variant folder name.
        project.SettingsLayout.VariantFolderName = firstVariant?.FolderNameIntelligent;
        // Settings are persisted only after both the layout and the variant names are set.
        project.SettingsLayout.Store();

        return ret;
    }

    private static Layout getLayout(DirectoryInfo layoutFolderPath)
    {
       return new Layout(layoutFolderPath);
    }

    private static void adjustLayoutJsonContentName(FileInfo layoutJsonFilePath, string layoutName)
    {
      var rawContent = layoutJsonFilePath.CheckExists().ReadAllText(Encoding.UTF8);
      string json = rawContent;
      // json starts as the raw text, so if the callback stops before its last line, the file is
      // written back with that raw text.
      JsonReadProtector.Protect(layoutJsonFilePath, rawContent,
        () =>
        {
            JObject jsonConfiguration = JObject.Parse(json);

            modifyName(jsonConfiguration, layoutName);

            json = jsonConfiguration.AsString();
        });

      layoutJsonFilePath.WriteAllText(json, Encoding.UTF8);
    }

    private static void modifyName(JToken j, string layoutName)
    {
        // Only an existing value at settings.name is replaced; a missing path or a non-value token
        // leaves the JSON as it was.
        if (j.SelectToken("$.settings.name") is JValue jName)
        {
            jName.Value = layoutName;
        }
    }

    private static string makeValidFolderName(string baseFolderPath, string desiredName)
    {
        // An empty name returns an empty string, which the DirectoryInfo constructor in
        // CreateLayout rejects with an ArgumentException.
        if (string.IsNullOrEmpty(desiredName))
            return string.Empty;

        // Keeps spaces and letter case, so "My Layout" stays "My Layout".
        string original = ProducerStringHelper.MakeValidFolderName(desiredName, new ValidFileOrFolderNameParameters()
        {
            ForceLowerCase = false,
            AdditionalValidChars = [' ']
        });

        string ret = ZspPathHelper.Combine(baseFolderPath, original);

        if (!Directory.Exists(ret))
            return ret;

        // For example, if "My Layout" exists, the loop tries "My Layout-1" through "My Layout-9".
        // If all of those exist, it appends a GUID of 32 hex digits without dashes.
        for (int i = 1; i < 10; i++)
        {
            ret = ZspPathHelper.Combine(baseFolderPath, $"{original}-{i}");

            if (!Directory.Exists(ret))
                return ret;
        }

        ret = ZspPathHelper.Combine(baseFolderPath, $"{original}-{Guid.NewGuid().ToString("N")}");
        return ret;
    }
}
