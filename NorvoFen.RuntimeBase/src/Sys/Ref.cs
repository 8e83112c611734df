/*
 * A mutable holder for a reference, so every owner of the same Ref sees a replaced Value.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBase.Sys;

public class Ref<T> where T : class
{
    private T _value;

    [DebuggerStepThrough]
    public Ref(T value) => _value = value;

    public T Value
    {
        [DebuggerStepThrough] get => _value;
        [DebuggerStepThrough] set => _value = value;
    }
}
