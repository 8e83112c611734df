/*
 * Compiles a LESS string that has no file of its own into CSS with dotless, and throws the
 * logger's collected LessException when the transform fails.
 */
using dotless.Core;
using dotless.Core.Parser;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using System;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing
{
    public static class LessInMemoryProcessor
    {
        public static string Transform(string less, OutputFlavor outputFlavor, IRenderingCentral central, string sourceFilePath = null)
        {
            MyLessLogger myLessLogger = new MyLessLogger(central);
            // Debug mode is on only for the Preview flavor, both here and on the engine.
            var parser = new Parser()
                         {
                             Debug = outputFlavor == OutputFlavor.Preview,
                             Importer = new MyLessImporter(central, sourceFilePath == null ? null : new System.IO.FileInfo(sourceFilePath), outputFlavor, null)
                         };
            LessEngine lessEngine = new LessEngine(parser);
            lessEngine.Debug = outputFlavor == OutputFlavor.Preview;
            lessEngine.Logger = myLessLogger;
            DateTime now = DateTime.Now;
            // The name only labels the in-memory input; it is built from the current tick count.
            string fileName = $"in-memory-{now.Ticks}.less";
            string css = lessEngine.TransformToCss(less, fileName);
            // Errors logged by dotless do not throw from TransformToCss, so a failed transform
            // throws the collected exception here.
            if (!lessEngine.LastTransformationSuccessful && myLessLogger.Exception != null)
                throw myLessLogger.Exception;
            return css;
        }
    }
}
