/*
 * Accumulates script output text. Appending null adds nothing, and Clear empties the buffer so it
 * can be reused.
 */
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

public sealed class ScriptEngineResult
{
    private readonly StringBuilder _result = new();

    public void Append(string text)
    {
        _result.Append(text);
    }

    public override string ToString()
    {
        return _result.ToString();
    }

    public void Clear()
    {
        _result.Clear();
    }

    public int Length => _result.Length;
}
