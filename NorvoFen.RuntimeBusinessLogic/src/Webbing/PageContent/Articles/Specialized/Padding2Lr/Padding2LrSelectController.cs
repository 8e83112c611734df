/*
 * Moves a left/right padding pair between a StringObjectDictionary and a Padding2LrSelectModel.
 * GetModel reads the fieldName-left and fieldName-right keys, GetDefaults reads the left and right
 * style defaults, and DeleteModel removes the whole key family. PutModel and MergeModel share
 * doPutModel, which writes both side keys and then a combined value under fieldName itself;
 * PutModel overwrites, MergeModel only fills keys that are absent.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding2Lr;

public static class Padding2LrSelectController
{
    public static Padding2LrSelectModel GetModel(StringObjectDictionary values, string fieldName)
    {
        if (values == null)
        {
            return null;
        }

        // Each side falls back to an empty string when ConvertHelper.ToString yields null, so the
        // returned model has no null sides.
        var result =
            new Padding2LrSelectModel
            {
                PaddingLeft = ConvertHelper.ToString(values[fieldName + "-left"]) ?? string.Empty,
                PaddingRight = ConvertHelper.ToString(values[fieldName + "-right"]) ?? string.Empty
            };

        return result;
    }

    public static Padding2LrSelectModel GetDefaults(IEnumerable<StyleDefault> defaults)
    {
        var tmp=defaults.ToArray();

        var result =
            new Padding2LrSelectModel
            {
                PaddingLeft = ConvertHelper.ToString(tmp.GetDefault("left")),
                PaddingRight = ConvertHelper.ToString(tmp.GetDefault("right"))
            };

        return result;
    }  
    
    public static void DeleteModel(StringObjectDictionary values, string fieldName)
    {
        // The keys are copied into a list before removal so the dictionary is not changed while it
        // is being enumerated. With fieldName padding this removes padding, padding-left,
        // padding-right and any other key starting with padding-.
        values.Select(pair => pair.Key).Where(key => key.StartsWithNoCase(fieldName + "-") || key.EqualsNoCase(fieldName)).ToList().ForEach(key => values.Remove(key));
    }


    public static void MergeModel(StringObjectDictionary values, string fieldName,
                                  Padding2LrSelectModel model)
    {
        if (!model.IsEmpty())
        {
            doPutModel(values, fieldName, model, onlyIfNonExisting: true);
        }
    }

    public static void PutModel(StringObjectDictionary values, string fieldName,
                                Padding2LrSelectModel model)
    {
        doPutModel(values, fieldName, model, onlyIfNonExisting: false);
    }

    private static void doPutModel(StringObjectDictionary values, string fieldName, Padding2LrSelectModel model,
                                   bool onlyIfNonExisting)
    {
        // TrimAll runs before any side is read, so both side keys and the combined value under
        // fieldName come from the model as that call leaves it, and the combined key is written
        // last.
        model.TrimAll();
        assignValue(values, fieldName + "-left", model.PaddingLeft, onlyIfNonExisting);
        assignValue(values, fieldName + "-right", model.PaddingRight, onlyIfNonExisting);
        var single = model.MakeSingle();
        assignValue(values, fieldName, single, onlyIfNonExisting);
    }

    private static void assignValue(StringObjectDictionary values, string key, string value, bool onlyIfNonExisting)
    {
        // TryAdd keeps a value already stored under the key, which lets MergeModel leave existing
        // settings alone; a null dictionary makes both branches do nothing.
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
