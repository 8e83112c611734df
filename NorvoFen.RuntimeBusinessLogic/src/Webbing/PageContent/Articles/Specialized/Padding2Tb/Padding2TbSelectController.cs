/*
 * Maps a top/bottom padding pair between a StringObjectDictionary, keyed fieldName-top and
 * fieldName-bottom, and a Padding2TbSelectModel. Writes go through doPutModel, which normalizes
 * the model in place, stores both sides and then the joined pair under fieldName; PutModel
 * overwrites, while MergeModel only adds missing keys and skips a null model.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding2Tb;

public static class Padding2TbSelectController
{
    public static Padding2TbSelectModel GetModel(StringObjectDictionary values, string fieldName)
    {
        if (values == null)
        {
            return null;
        }

        var result =
            new Padding2TbSelectModel
            {
                PaddingTop = ConvertHelper.ToString(values[fieldName + "-top"]) ?? string.Empty,
                PaddingBottom = ConvertHelper.ToString(values[fieldName + "-bottom"]) ?? string.Empty
            };

        return result;
    }

    public static Padding2TbSelectModel GetDefaults(IEnumerable<StyleDefault> defaults)
    {
        // A null defaults sequence leaves tmp null, so neither lookup runs and
        // ConvertHelper.ToString receives null; unlike GetModel, no empty-string fallback is
        // applied.
        var tmp=defaults?.ToArray();

        var result =
            new Padding2TbSelectModel
            {
                PaddingTop = ConvertHelper.ToString(tmp?.GetDefault("top")),
                PaddingBottom = ConvertHelper.ToString(tmp?.GetDefault("bottom"))
            };

        return result;
    }  
    
    public static void DeleteModel(StringObjectDictionary values, string fieldName)
    {
        // ToList snapshots the matching keys before removal so the dictionary is not modified
        // mid-enumeration; any key starting with fieldName and a hyphen is removed, not only the
        // two sides.
        values.Select(pair => pair.Key).Where(key => key.StartsWithNoCase(fieldName + "-") || key.EqualsNoCase(fieldName)).ToList().ForEach(key => values.Remove(key));
    }


    public static void MergeModel(StringObjectDictionary values, string fieldName,
                                  Padding2TbSelectModel model)
    {
        if (!model.IsEmpty())
        {
            doPutModel(values, fieldName, model, onlyIfNonExisting: true);
        }
    }

    public static void PutModel(StringObjectDictionary values, string fieldName,
                                Padding2TbSelectModel model)
    {
        doPutModel(values, fieldName, model, onlyIfNonExisting: false);
    }

    private static void doPutModel(StringObjectDictionary values, string fieldName, Padding2TbSelectModel model,
                                   bool onlyIfNonExisting)
    {
        // Normalizing first makes the side keys and MakeSingle agree. Example: top 5px and bottom
        // 8px, if both normalize unchanged, store fieldName-top 5px, fieldName-bottom 8px and
        // fieldName '5px 8px'.
        model.TrimAll();
        // With a null model every value here is null, so PutModel stores null under all three
        // keys.
        assignValue(values, fieldName + "-top", model?.PaddingTop, onlyIfNonExisting);
        assignValue(values, fieldName + "-bottom", model?.PaddingBottom, onlyIfNonExisting);
        var single = model?.MakeSingle();
        assignValue(values, fieldName, single, onlyIfNonExisting);
    }

    private static void assignValue(StringObjectDictionary values, string key, string value, bool onlyIfNonExisting)
    {
        // TryAdd keeps an existing entry during a merge; a null dictionary is ignored by both
        // branches.
        if (onlyIfNonExisting)
        {
            values?.TryAdd(key, value);
        }
        else
        {
            if (values != null)
            {
                values[key] = value;
            }
        }
    }
}
