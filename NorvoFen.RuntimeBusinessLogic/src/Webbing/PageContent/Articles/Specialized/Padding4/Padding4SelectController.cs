/*
 * Maps four padding sides between a StringObjectDictionary, under fieldName-left, -top, -right and
 * -bottom, and a Padding4SelectModel. PutModel and MergeModel share doPutModel, which normalizes
 * the model in place, writes the four sides and then the shorthand from MakeSingle under
 * fieldName. PutModel overwrites existing keys; MergeModel only adds missing ones and does nothing
 * for a null model.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding2Lr;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4;

public static class Padding4SelectController
{
    public static Padding4SelectModel GetModel(StringObjectDictionary values, string fieldName)
    {
        if (values == null)
        {
            return null;
        }

        // Each side falls back to an empty string when conversion yields null, so the returned
        // model has no null sides.
        var result = new Padding4SelectModel
                     {
                         PaddingLeft = ConvertHelper.ToString(values[fieldName + "-left"]) ?? string.Empty,
                         PaddingTop = ConvertHelper.ToString(values[fieldName + "-top"]) ?? string.Empty,
                         PaddingRight = ConvertHelper.ToString(values[fieldName + "-right"]) ?? string.Empty,
                         PaddingBottom = ConvertHelper.ToString(values[fieldName + "-bottom"]) ?? string.Empty
                     };

        return result;
    }

    public static Padding4SelectModel GetDefaults(IEnumerable<StyleDefault> defaults)
    {
        // With null defaults every lookup is skipped and ConvertHelper.ToString receives null.
        var tmp=defaults?.ToArray();
        
        var result = new Padding4SelectModel
                     {
                         PaddingLeft = ConvertHelper.ToString(tmp?.GetDefault("left")),
                         PaddingTop = ConvertHelper.ToString(tmp?.GetDefault("top")),
                         PaddingRight = ConvertHelper.ToString(tmp?.GetDefault("right")),
                         PaddingBottom = ConvertHelper.ToString(tmp?.GetDefault("bottom"))
                     };

        return result;
    }  
    
    public static void DeleteModel(StringObjectDictionary values, string fieldName)
    {
        // Keys are collected into a list first so removal does not modify the dictionary
        // mid-enumeration; every key starting with fieldName and a hyphen goes, as does fieldName
        // itself.
        values.Select(pair => pair.Key).Where(key => key.StartsWithNoCase(fieldName + "-") || key.EqualsNoCase(fieldName)).ToList().ForEach(key => values.Remove(key));
    }


    public static void MergeModel(StringObjectDictionary values, string fieldName,
                                  Padding4SelectModel model)
    {
        if (!model.IsEmpty())
        {
            doPutModel(values, fieldName, model, onlyIfNonExisting: true);
        }
    }

    public static void PutModel(StringObjectDictionary values, string fieldName,
                                Padding4SelectModel model)
    {
        doPutModel(values, fieldName, model, onlyIfNonExisting: false);
    }

    private static void doPutModel(StringObjectDictionary values, string fieldName, Padding4SelectModel model,
                                   bool onlyIfNonExisting)
    {
        // Normalizing first makes the side keys and the shorthand agree. Example: left 10px, top
        // 5px, right 10px, bottom 8px, if each normalizes unchanged, store those four and
        // fieldName as '5px 10px 8px'.
        model.TrimAll();
        assignValue(values, fieldName + "-left",   model?.PaddingLeft,   onlyIfNonExisting);
        assignValue(values, fieldName + "-top",    model?.PaddingTop,    onlyIfNonExisting);
        assignValue(values, fieldName + "-right",  model?.PaddingRight,  onlyIfNonExisting);
        assignValue(values, fieldName + "-bottom", model?.PaddingBottom, onlyIfNonExisting);
        // For a null model the null-conditional yields null rather than MakeSingle's empty string,
        // so PutModel stores null under all five keys.
        var single = model?.MakeSingle();
        assignValue(values, fieldName, single, onlyIfNonExisting);
    }

    private static void assignValue(StringObjectDictionary values, string key, string value, bool onlyIfNonExisting)
    {
        // TryAdd leaves an existing entry untouched during a merge; a null dictionary is ignored
        // by both branches.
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
