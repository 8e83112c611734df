// Part of NorvoFen.JavaScriptEngineRunner, the product's missing script runner assembly, written here in 011 (see README).
using System;
using NorvoFen.JavaScriptEngineRunner.Logging;

namespace NorvoFen.JavaScriptEngineRunner
{
    /// <summary>
    /// What the host objects of a script see of the runner that runs it.
    /// </summary>
    public interface IJsRunner
    {
        IJsRunnerLogger Logger { get; }
        void AddHostObject(string name, object obj);
        void Execute(string script);
        void ThrowHostException(Exception exception);
    }
}
