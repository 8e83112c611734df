/*
 * Merges the values arrays of two values.json files: every source entry whose uniqueID is absent
 * from the target is appended to the target. The target file is rewritten only when something was
 * added, and existing target entries are never changed.
 */
using System;
using System.IO;
using NorvoFen.ToolsConverterRuntime.Tools;
using Newtonsoft.Json.Linq;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion
{
    public sealed class VariantsMerger
    {
        /// <summary>
        /// Expects both files to hold a JSON object with a values array whose entries are objects.
        /// </summary>
        public void MergeVariantValues(string copyFromValuesFilePath, string mergeIntoValuesFilePath)
        {
            var copySourceValuesDocument = JObject.Parse(File.ReadAllText(copyFromValuesFilePath));
            var copyIntoValuesDocument = JObject.Parse(File.ReadAllText(mergeIntoValuesFilePath));
            var whatValuesGot = copySourceValuesDocument["values"] as JArray;
            var intoValuesGot = copyIntoValuesDocument["values"] as JArray;
            var didModify = false;
            foreach (var whatValueItem in whatValuesGot)
            {
                var uniqueId = ToolsConverterStringHelper.ToStringOrDefault(whatValueItem["uniqueID"], null);
                var value = whatValueItem["value"];
                var manuallyModified = whatValueItem["manuallyModified"];

                bool contains = false;
                foreach (var intoValueItem in intoValuesGot)
                {
                    var currentUniqueId = ToolsConverterStringHelper.ToStringOrDefault(((JObject)intoValueItem)["uniqueID"], null);
                    // The id match ignores case here, so an entry that differs only in letter case
                    // counts as present.
                    if (String.Equals(uniqueId, currentUniqueId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        contains = true;
                        break;
                    }
                }
                if (!contains)
                {
                    didModify = true;
                    // OK, jetzt der Kopier-Vorgang
                    var obj = new JObject(
                        new JProperty("uniqueID", uniqueId),
                        new JProperty("value", value)
                    );
                    // manuallyModified is carried over only when it is true; other properties of
                    // the source entry are dropped.
                    if (manuallyModified != null && manuallyModified.Value<bool>())
                    {
                        obj.Add(new JProperty("manuallyModified", true));
                    }
                    intoValuesGot.Add(obj);
                }
            }
            // Writing only when an entry was added leaves an unchanged target file untouched; the
            // new text comes from JsonHelper.AsString as UTF-8.
            if (didModify)
            {
                var strCopyIntoValuesDocument = JsonHelper.AsString(copyIntoValuesDocument);
                File.WriteAllText(mergeIntoValuesFilePath, strCopyIntoValuesDocument, System.Text.Encoding.UTF8);
            }
        }
    }
}
