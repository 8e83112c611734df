/*
 * Converts the tags JSON array of project.json into ProjectTemplateTag objects and returns an
 * empty array for null input.
 */
#nullable enable
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Sys.Json;

namespace NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Configuration
{
    internal static class ProjectTemplateTagsLoader
    {
        public static IEnumerable<ProjectTemplateTag> LoadTags(IEnumerable<JToken>? tags)
        {
            var result = new List<ProjectTemplateTag>();

            if (tags != null)
            {
                // The foreach casts each element to JObject, so an entry that is not an object
                // throws InvalidCastException.
                foreach (JObject tagData in tags)
                {
                    var j1 = tagData["tag"];
                    var j2 = tagData["orderPosition"];
                    var j3 = tagData["runningIndex"];

                    // Missing tag text becomes an empty string, and a missing orderPosition or
                    // runningIndex becomes 0.
                    result.Add(new ProjectTemplateTag
                    {
                        Tag = j1.ValueLazy<string?>(null) ?? string.Empty,
                        OrderPosition = j2.ValueLazy(0),
                        RunningIndex = j3.ValueLazy(0)
                    });
                }
            }

            return result.ToArray();
        }
    }
}
