/*
 * Holds a shared pair separator constant, the vertical bar.
 */
namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    static class ValuesMaker
    {
        public const string PairSeparator = "|";

    }
}
