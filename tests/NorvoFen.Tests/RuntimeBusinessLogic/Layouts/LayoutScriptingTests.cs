using System;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Layouts
{
    public class LayoutScriptingTests
    {
        private static readonly string layoutFolderPath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RuntimeBusinessLogic", "Layouts", "Data", "TestLayout");

        /// <summary>
        /// A layout formula runs through the script engine, which calls the colour and number functions.
        /// </summary>
        [Fact]
        public void FormulasComputeColoursAndNumbers()
        {
            var scripting = new LayoutScriptingController(null, null);
            try
            {
                Assert.Equal("#264d73", scripting.EvaluateFormula("darken(#336699, 10%)", null).ToLowerInvariant());
                Assert.Equal("15px", scripting.EvaluateFormula("add(10px, 5px)", null));
                Assert.Equal("purple", scripting.EvaluateFormula("mix(#ff0000, #0000ff)", null));
                Assert.Equal("#666666", scripting.EvaluateFormula("darken(grayscale(#336699), 0%)", null));
                Assert.Equal("rgba(0, 0, 10, 0.5)", scripting.EvaluateFormula("blue(rgba(0, 0, 0, 0.5), 10)", null));
            }
            finally
            {
                scripting.Cleanup();
            }
        }

        /// <summary>
        /// A number outside the Int16 range fails the function's number check, not the number's own range check.
        /// </summary>
        [Fact]
        public void OutOfRangeNumberFailsTheNumberCheck()
        {
            var scripting = new LayoutScriptingController(null, null);
            try
            {
                var error = Assert.Throws<InterpreterException>(() => scripting.EvaluateFormula("eq(40000, 1)", null));
                Assert.NotEqual(new ArgumentOutOfRangeException("value").Message, error.Description);
            }
            finally
            {
                scripting.Cleanup();
            }
        }

        /// <summary>
        /// A pixel number carries its unit and prints with it.
        /// </summary>
        [Fact]
        public void PixelNumberPrintsWithItsUnit()
        {
            Assert.Equal("5px", Number.Pixel(5).ToString());
        }

        /// <summary>
        /// A variant's value of a formula item is computed by the script host object, which reads the
        /// variant's own value of the item that the formula names.
        /// </summary>
        [Fact]
        public void FormulaItemReadsTheVariantsValues()
        {
            _ = TestHost.Instance; // the started host hands layouts their editor types
            var layout = new Layout(new DirectoryInfo(layoutFolderPath));
            var red = new LayoutVariant(new DirectoryInfo(Path.Combine(layoutFolderPath, "variants", "02-Red")));

            var value = red.GetValue(new LayoutVariantGetValueInfo { ItemUniqueID = "darkColor", Layout = layout });

            Assert.Equal("#cc0000", value.Value.ToLowerInvariant());
        }

        /// <summary>
        /// A script error in a formula comes back as the interpreter's exception with the formula's file.
        /// </summary>
        [Fact]
        public void ScriptErrorNamesTheFormulasFile()
        {
            var scripting = new LayoutScriptingController(null, null);
            try
            {
                var error = Assert.Throws<InterpreterException>(() => scripting.EvaluateFormula("nosuchfunction(1)", "layout.json"));
                Assert.Equal("layout.json", error.SourceFilePath);
            }
            finally
            {
                scripting.Cleanup();
            }
        }
    }
}
