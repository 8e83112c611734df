/*
 * Gathers scripts to run after the page is rendered, each with its source file path, and keeps
 * only the first occurrence of each script text.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

public sealed class ScriptsToRunOnFinishedPage
{
    private List<ScriptInfo> _scripts;

    public IEnumerable<ScriptInfo> GetAll()
    {
        // The list is null before the first accepted Add and after Clear, so an empty sequence is
        // returned instead.
        return _scripts ?? [];
    }

    public void Add(string script, string filePath)
    {
        // A null script or an empty path is silently skipped.
        if (script != null && !string.IsNullOrEmpty(filePath))
        {
            _scripts ??= [];

            // Text is compared ordinally, so a repeat from another file keeps the first path.
            if (!_scripts.Any(i => i.Text?.Equals(script) ?? false))
            {
                _scripts.Add(new ScriptInfo { FilePath = filePath, Text = script });
            }
        }
    }

    public void Clear()
    {
        _scripts = null;
    }

    public sealed class ScriptInfo
    {
        public string Text { get; [PublicAPI] init; }

        public string FilePath { get; [PublicAPI] init; }
    }
}
