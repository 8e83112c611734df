// Part of NorvoFen.JavaScriptEngineRunner, the product's missing script runner assembly, written here in 011 (see README).
namespace NorvoFen.JavaScriptEngineRunner
{
    /// <summary>
    /// PreferedImplementation names the engine the host would rather have; the only one here is the
    /// SlimScriptEngine, which every JsRunner runs through.
    /// </summary>
    public class JsRunnerConfiguration
    {
        public string PreferedImplementation { get; set; }
    }
}
