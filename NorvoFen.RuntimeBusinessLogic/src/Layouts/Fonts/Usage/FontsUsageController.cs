/*
 * Detects whether the set of web fonts a project needs has changed. It merges the actually used
 * and temporarily used fonts and compares them with a JSON snapshot kept in the project's dynamic
 * settings. On a change, or when forced, it stamps a new last-changed time through the web fonts
 * generator. The snapshot is stored only on non-temporary checks, so after a temporary check the
 * next ordinary check still sees the same difference.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using Ralvenor.VoyagerLibrary.Common;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage
{
    public sealed class FontsUsageController
    {
        WebProject _project = null;

        public FontsUsageController(WebProject project)
        {
            _project = project;
        }

        public bool CheckNotifyPossibleWebFontsChanged(bool temporary = false, bool force = false)
        {
            var actualUsed = new ActuallyUsedFontsController(_project);
            var temporaryUsed = new TemporaryUsedFontsController(_project);

            // Union uses FontUsage's default reference equality, so it drops duplicates only when
            // both sources return the same instance.
            List<FontUsage> currentWebFonts = Enumerable.Union(
                actualUsed.GetAllWebFontsThatNeedToBeIncluded(),
                temporaryUsed.GetAllWebFontsThatNeedToBeIncluded()).ToList();
            var previousWebFonts = getPreviousWebFonts().ToList();
            var changed = !areEqual(currentWebFonts, previousWebFonts);
            if(force || changed)
            {
                var changedTime = DateTime.Now;
                LogAndTraceHelper.LogInfo($"Web-Fonts-Änderung im Projekt '{_project?.BaseFolderPath}' erkannt. Merke neues Geändert-Datum '{changedTime}'.");

                WebFontsGenerator.SetLastWebFontsChanged(_project, changedTime);

                // Temporary checks leave the stored snapshot untouched.
                if(!temporary)
                {
                    setPreviousWebFonts(currentWebFonts);
                }

            }
            // Returns whether a change was found, not whether a stamp was written; force with no
            // change stamps a time but returns false.
            return changed;
        }

        /// <summary>
        /// Both lists are sorted by Family, serialized to JSON and compared case-insensitively.
        /// OrderBy is stable, so two records with the same family in a different order still
        /// compare unequal.
        /// </summary>
        static bool areEqual(IEnumerable<FontUsage> fonts1, IEnumerable<FontUsage> fonts2)
        {
            if(fonts1 == null && fonts2 == null)
            {
                return true;
            }

            if(fonts1 == null || fonts2 == null)
            {
                return false;
            }

            var orderedFonts1 = fonts1.OrderBy(f => f.Family).ToArray();
            var orderedFonts2 = fonts2.OrderBy(f => f.Family).ToArray();

            var json1 = JsonConvert.SerializeObject(orderedFonts1);
            var json2 = JsonConvert.SerializeObject(orderedFonts2);

            return json1.EqualsNoCase(json2);
        }

        IEnumerable<FontUsage> getPreviousWebFonts()
        {
            var previousWebFontsJson = ConvertHelper.ToString(_project.SettingsDynamic["WebFonts.PreviousWebFonts"]);

            // A missing or empty setting gives an empty array, so on the first check any current
            // font counts as a change.
            return (!string.IsNullOrEmpty(previousWebFontsJson) ? JsonConvert.DeserializeObject<IEnumerable<FontUsage>>(previousWebFontsJson) : Array.Empty<FontUsage>());
        }

        void setPreviousWebFonts(IEnumerable<FontUsage> fonts)
        {
            // The indentation does not affect comparison, because areEqual serializes both sides
            // afresh.
            var previousWebFontsJson = fonts is null ? string.Empty : JsonConvert.SerializeObject(fonts, Newtonsoft.Json.Formatting.Indented);

            _project.SettingsDynamic["WebFonts.PreviousWebFonts"] = previousWebFontsJson;
            // Flush persists the snapshot immediately.
            _project.SettingsDynamic.Flush();
        }
    }
}
