// Stand-in for the maker's Ralvenor.VoyagerLibrary: lets the program resolve "$(Name)" macros in logging file paths.
namespace Ralvenor.VoyagerLibrary.Logging
{
    public delegate void ExpandFilePathMacroResolver(string macroName, ref string macroValueToReplaceWith);

    public sealed class ExpandFilePathMacrosResolverWrapper
    {
        private readonly ExpandFilePathMacroResolver _resolver;

        public ExpandFilePathMacrosResolverWrapper(ExpandFilePathMacroResolver resolver)
        {
            _resolver = resolver;
        }

        public string Resolve(string macroName)
        {
            string value = null;
            _resolver?.Invoke(macroName, ref value);
            return value;
        }
    }
}
