// Stands in for the dotless LESS compiler (not served): turns LESS into CSS. It compiles the LESS that the
// layouts use: variables and "@{…}" interpolation, nested rules with "&", mixins (also with parameters and
// "#namespace > .mixin"), operations, colour and number functions, "~" escapes, @media bubbling, @import.
// Guards, loops and :extend are not compiled (the rule is written as it stands).
using System;
using System.Collections.Generic;
using System.Text;
using dotless.Core.Loggers;
using dotless.Core.Parser.Tree;

namespace dotless.Core
{
    public class LessEngine
    {
        public LessEngine(dotless.Core.Parser.Parser parser) => Parser = parser;

        public LessEngine() : this(new dotless.Core.Parser.Parser())
        {
        }

        public dotless.Core.Parser.Parser Parser { get; }

        public bool Debug { get; set; }

        public ILogger Logger { get; set; }

        /// <summary>False when the last TransformToCss logged an error (it then returns an empty string).</summary>
        public bool LastTransformationSuccessful { get; private set; }

        public string TransformToCss(string source, string fileName)
        {
            try
            {
                var root = Parser.Parse(source, fileName);
                var css = new Evaluator().Run(root);
                LastTransformationSuccessful = true;
                return css;
            }
            catch (Exception x) when (x is FormatException || x is InvalidOperationException || x is ArgumentException)
            {
                LastTransformationSuccessful = false;
                Logger?.Log(LogLevel.Error, x.Message);
                return string.Empty;
            }
        }
    }
}
