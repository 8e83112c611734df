/*
 * Collects text to add to a page's head after rendering, each item tagged with its source file
 * path. Items with the same text are kept only once, and the list is created on the first accepted
 * Add.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

public sealed class HeadElementsToAddToFinishedPage
{
    private List<ElementInfo> _elementInfos;

    public IEnumerable<ElementInfo> GetAll()
    {
        // The list is null before the first accepted Add and after Clear, so an empty sequence is
        // returned instead.
        return _elementInfos ?? [];
    }

    public void Add(string content, string filePath)
    {
        // A null content or an empty path is silently ignored, but empty content is accepted.
        if (content != null && !string.IsNullOrEmpty(filePath))
        {
            _elementInfos ??= [];

            // Text is compared ordinally, so the same text added from another file keeps the first
            // path.
            if (_elementInfos.All(i => i.Text?.Equals(content) != true))
            {
                _elementInfos.Add(new ElementInfo { FilePath = filePath, Text = content });
            }
        }
    }

    public void Clear()
    {
        _elementInfos = null;
    }

    public sealed class ElementInfo
    {
        public string Text { get; [PublicAPI] init; }

        public string FilePath { get; [PublicAPI] init; }
    }
}
