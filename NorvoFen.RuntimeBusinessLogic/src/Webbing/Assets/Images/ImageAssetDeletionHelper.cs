using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

/// <summary>
/// The page items' part (WebDependencyManager's calls): the images that a deleted or changed article's or
/// container's values name (oid://image/…) are deleted when nothing else uses them any more.
/// </summary>
public static partial class ImageAssetDeletionHelper
{
    private static readonly Regex imageOidRegex = new(@"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)");

    public static void DeleteReferedImages(WebProject webProject, int articleID, IDictionary values, bool isSymlinkTarget, Cancelable cancelable)
    {
        deleteUnusedImages(webProject, getImageOids(values), cancelable);
    }

    /// <summary>The images the old values named and the new values no longer name.</summary>
    public static void DeleteReferedDeltaImages(WebProject webProject, int articleID, IDictionary oldValues, IDictionary newValues, bool isSymlinkTarget, Cancelable cancelable)
    {
        deleteUnusedImages(webProject, getImageOids(oldValues).Except(getImageOids(newValues)), cancelable);
    }

    private static IEnumerable<string> getImageOids(IDictionary values)
    {
        if (values == null) yield break;
        foreach (DictionaryEntry entry in values)
        {
            if (entry.Value is not string text) continue;
            foreach (Match match in imageOidRegex.Matches(text)) yield return match.Value;
        }
    }
}
