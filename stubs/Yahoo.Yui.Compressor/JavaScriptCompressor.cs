// Stand-in for the YUI Compressor's JavaScriptCompressor: minifies with NUglify and tells its findings to the ErrorReporter.
using System.Globalization;
using System.Text;
using System.Threading;
using EcmaScript.NET;
using NUglify;
using NUglify.JavaScript;

namespace Yahoo.Yui.Compressor
{
    public class JavaScriptCompressor
    {
        public CultureInfo ThreadCulture { get; set; } = CultureInfo.InvariantCulture;

        public Encoding Encoding { get; set; } = Encoding.UTF8;

        /// <summary>
        /// -1 writes everything on one line; else a line ends after about this many characters.
        /// </summary>
        public int LineBreakPosition { get; set; } = -1;

        public CompressionType CompressionType { get; set; } = CompressionType.Standard;

        public ErrorReporter ErrorReporter { get; set; }

        /// <summary>Renames local variables and functions to short names.</summary>
        public bool ObfuscateJavascript { get; set; } = true;

        /// <summary>Leaves literals and unneeded code as written.</summary>
        public bool DisableOptimizations { get; set; }

        /// <summary>Keeps the semicolon at the end of every statement.</summary>
        public bool PreserveAllSemicolons { get; set; }

        /// <summary>Renames locals even in scopes that call eval.</summary>
        public bool IgnoreEval { get; set; }

        public string Compress(string source)
        {
            if (CompressionType == CompressionType.None || string.IsNullOrEmpty(source)) return source;

            var previousCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = ThreadCulture;
            try
            {
                var settings = new CodeSettings
                {
                    LocalRenaming = ObfuscateJavascript ? LocalRenaming.CrunchAll : LocalRenaming.KeepAll,
                    CollapseToLiteral = !DisableOptimizations,
                    RemoveUnneededCode = !DisableOptimizations,
                    TermSemicolons = PreserveAllSemicolons,
                    EvalTreatment = IgnoreEval ? EvalTreatment.Ignore : EvalTreatment.MakeAllSafe,
                };
                if (LineBreakPosition > 0)
                {
                    settings.OutputMode = OutputMode.MultipleLines;
                    settings.LineBreakThreshold = LineBreakPosition;
                }
                var result = Uglify.Js(source, settings);
                foreach (var error in result.Errors)
                {
                    var lineSource = lineOf(source, error.StartLine);
                    if (error.IsError) ErrorReporter?.Error(error.Message, error.File, error.StartLine, lineSource, error.StartColumn);
                    else ErrorReporter?.Warning(error.Message, error.File, error.StartLine, lineSource, error.StartColumn);
                }
                return result.Code ?? string.Empty;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previousCulture;
            }
        }

        private static string lineOf(string source, int line)
        {
            var lines = source.Split('\n');
            return line >= 1 && line <= lines.Length ? lines[line - 1].TrimEnd('\r') : string.Empty;
        }
    }
}
