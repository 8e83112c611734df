/*
 * Builds typed field definitions from a JSON array of field objects. Each object's "type"
 * property, with its name matched ignoring case, is converted to a field type. That type's
 * attribute creates a definition instance, which then loads itself from the object together with
 * the style's JSON folder path. Children that are not objects are ignored by Children<JObject>().
 * Fields whose type gives no attribute or no instance are silently skipped. A null token returns
 * an empty list.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles
{
    public static class FieldDefinitionLoader
    {
        public static IEnumerable<WebStyleFieldDefinitionBase> LoadFields(JToken fields, IArticleStyleLike articleStyleLike)
        {
            var ret = new List<WebStyleFieldDefinitionBase>();
            if (fields != null)
            {
                foreach (JObject field in fields.Children<JObject>())
                {
                    var CurrentPropertyType = field.Properties().FirstOrDefault(p => p.Name.EqualsNoCase("type"));
                    if (CurrentPropertyType == null)
                    {
                        // A missing "type" aborts the whole load, so no definitions are returned
                        // even for earlier valid fields.
                        throw new ZpRuntimeBusinessLogicException("Es wurde kein Widget-Feld \'type\' gefunden.");
                    }

                    var info = StyleFieldTypeInformationAttribute.Get(
                        StyleFieldTypeHelper.Convert(CurrentPropertyType.Value.ToObject<string>()));

                    var def = info?.CreateWebStyleFieldDefinitionInstance(articleStyleLike);
                    def?.LoadFromJson(field, articleStyleLike?.LoadedFromJsonFolderPath);
                    if (def != null)
                    {
                        ret.Add(def);
                    }
                }
            }

            return ret;
        }
    }
}
