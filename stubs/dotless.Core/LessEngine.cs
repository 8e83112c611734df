// Stand-in for dotless' LessEngine: no LESS evaluation (variables, mixins, nesting stay as written); @import lines are inlined through the parser's importer.
using System;
using dotless.Core.Loggers;

namespace dotless.Core
{
    public class LessEngine
    {
        public LessEngine(Parser.Parser parser)
        {
            Parser = parser ?? new Parser.Parser();
        }

        public Parser.Parser Parser { get; }

        public bool Debug { get; set; }

        public ILogger Logger { get; set; }

        public bool LastTransformationSuccessful { get; private set; }

        /// <summary>
        /// Returns the style sheet with its imports inlined; an error is logged and gives an empty
        /// result with LastTransformationSuccessful false.
        /// </summary>
        public string TransformToCss(string source, string fileName)
        {
            try
            {
                var css = Parser.Parse(source ?? string.Empty, fileName).ToCss();
                LastTransformationSuccessful = true;
                return css;
            }
            catch (Exception x)
            {
                Logger?.Error(x.Message);
                LastTransformationSuccessful = false;
                return string.Empty;
            }
        }
    }
}
