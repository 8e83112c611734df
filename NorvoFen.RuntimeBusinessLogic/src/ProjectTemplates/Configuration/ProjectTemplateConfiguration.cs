/*
 * Reads a project template's settings and tags once, at construction, from infos/project.json
 * under the template's base folder and exposes them as properties. The constructor stores the
 * owning template first because the file path is derived from it, then load parses the JSON inside
 * JsonReadProtector.Protect. Settings that are absent keep their defaults. IsSelectable is the
 * only public value set from outside after loading, and IsProtected combines the file flag with
 * the license state on every read.
 */
#nullable enable
using MoreLinq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Version = System.Version;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Configuration
{
    [DebuggerDisplay("{DebuggerInfo}")]
    public class ProjectTemplateConfiguration
    {
        private bool _isProtected;

        private readonly List<ProjectTemplateTag> _tags = [];

        public ProjectTemplateConfiguration(ProjectTemplate layout)
        {
            // This must be assigned before load runs, because ConfigurationFilePath reads
            // ProjectTemplate.BaseFolderPath.
            ProjectTemplate = layout;

            load();
        }
        /// <summary>
        /// Example: tags "a" at 1 and "b" at 2 show as 2 Tags: „a @ 1', 'b @ 2“.
        /// </summary>
        internal string DebuggerInfo =>
          _tags.Count > 0
            ? $"{_tags.Count} Tags: „{string.Join("', '", _tags.Select(t => t.DebuggerInfo))}“"
            : "0 Tags";

        private void load()
        {
            var layoutJson = ConfigurationFilePath.CheckExists().ReadAllText(Encoding.UTF8);

            // Parsing runs as a callback inside JsonReadProtector.Protect, which also receives the
            // file path and the raw text.
            JsonReadProtector.Protect(ConfigurationFilePath, layoutJson,
              () =>
              {
                  var j1 = JObject.Parse(layoutJson);
                  var j2 = j1["settings"];

                  // Without a settings object every setting keeps its default: Version,
                  // MinAppVersion and MaxAppVersion stay null, flags stay false and counters stay
                  // 0. Tags are still read.
                  if (j2 != null)
                  {
                      var versionText = j2["version"].ValueLazy<string?>(null);
                      var minAppVersionText = j2["minAppVersion"].ValueLazy<string?>(null);
                      var maxAppVersionText = j2["maxAppVersion"].ValueLazy<string?>(null);

                      ImportBoilerplate = j2["importBoilerplate"].ValueLazy(false);
                      UrlPart = j2["urlPart"].ValueLazy<string?>(null);
                      _isProtected = j2["isProtected"].ValueLazy(false);

                      // Missing or empty version text becomes Version 0.0 rather than null. Text
                      // such as "1.2.3" is parsed by System.Version, which throws on malformed
                      // input.
                      Version = string.IsNullOrEmpty(versionText) ? new Version() : new Version(versionText!);
                      MinLic = j2["minLic"].ValueLazyEnumFromInt(MinimumLayoutLicense.Level0);
                      MinAppVersion = string.IsNullOrEmpty(minAppVersionText) ? new Version() : new Version(minAppVersionText!);
                      MaxAppVersion = string.IsNullOrEmpty(maxAppVersionText) ? new Version() : new Version(maxAppVersionText!);
                      WasDownloaded = j2["wasDownloaded"].ValueLazy(false);
                      OfflineAvailable = j2["offlineAvailable"].ValueLazy(false);
                      OrderPosition = j2["orderPosition"].ValueLazy(0);
                      RunningIndex = j2["runningIndex"].ValueLazy(0);
                  }

                  // This runs whether or not settings exist. A tags entry that is missing or is
                  // not a JSON array reaches the loader as null and adds nothing.
                  _tags.AddRange(ProjectTemplateTagsLoader.LoadTags(j1["tags"] as JArray));
              });
        }

        private ProjectTemplate ProjectTemplate { get; }

        public bool IsSelectable { get; set; }

        /// <summary>
        /// The flag is evaluated on every read, so on a manufacturer installation a template never
        /// counts as protected, even when the file sets isProtected to true.
        /// </summary>
        public bool IsProtected
            => _isProtected && LicenseManager.Instance.IsManufacturerInstallation == false;

        public string? UrlPart { get; private set; }

        public bool ImportBoilerplate { get; private set; }

        private bool WasDownloaded { get; set; }

        private bool OfflineAvailable { get; set; }

        public int OrderPosition { get; private set; }

        public int RunningIndex { get; private set; }

        public Version? Version { get; private set; }

        private Version? MinAppVersion { get; set; }

        private Version? MaxAppVersion { get; set; }

        public MinimumLayoutLicense MinLic { get; private set; }

        private FileInfo ConfigurationFilePath
            => ProjectTemplate.BaseFolderPath.CombineFile("infos", "project.json");

        /// <summary>
        /// Each call returns a new array, so callers cannot change the loaded tag list.
        /// </summary>
        public ProjectTemplateTag[] Tags => _tags.ToArray();
    }

    /// <summary>
    /// Holds one tag entry as read by ProjectTemplateTagsLoader. DebuggerInfo shows only the tag
    /// and its order position.
    /// </summary>
    [DebuggerDisplay("{DebuggerInfo}")]
    public sealed class ProjectTemplateTag
    {
        public string? Tag { get; set; }
        public int OrderPosition { get; set; }
        public int RunningIndex { get; set; }

        internal string DebuggerInfo => $"{Tag} @ {OrderPosition}";
    }
}
