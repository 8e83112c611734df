/*
 * Evaluates formula strings for one layout and variant against a scripting context that carries a
 * JavaScript runner. A formula that parses as a color (without a leading @) or as a number is
 * reformatted directly. Anything else goes to a new LayoutScriptingProcessor built on the shared
 * context, run under invariant culture. Cleanup disposes the runner only if this controller
 * created it, and both Dispose and the finalizer call Cleanup.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel
{
   public sealed class LayoutScriptingController : IDisposable
   {
      private readonly LayoutScriptingContext _context;
      private readonly bool _ownsScriptEngine;

      private JsRunner _scriptEngine;

      #region Construction
      public LayoutScriptingController(Layout layout, LayoutVariant variant, JsRunner scriptEngine = null)
      {
         _scriptEngine = scriptEngine ??
                         new JsRunner(DefaultJsRunnerLogger.Instance, DefaultJsRunnerConfiguration.Instance);

         // Recording ownership keeps Cleanup from disposing a runner that the caller passed in.
         _ownsScriptEngine = scriptEngine == null;
         _context = new LayoutScriptingContext
         {
            Layout = layout,
            Variant = variant,
            Shared =
            {
               ScriptEngine = _scriptEngine
            }
         };
      }

      /// <summary>
      /// An owned runner is still disposed if Dispose is never called.
      /// </summary>
      ~LayoutScriptingController() => Cleanup();
      #endregion

      public LayoutScriptingContext Context => _context;

      public void Cleanup()
      {
         if(_ownsScriptEngine && _scriptEngine != null)
         {
            // Clearing the field before disposing makes a repeated Cleanup call do nothing.
            var scriptEngine = _scriptEngine;
            _scriptEngine = null;
            scriptEngine.Dispose();
         }
      }

      public string[] GetAffectedItemNames(string formula)
      {
         // The result is discarded. The names are read from the shared context after evaluation,
         // without setting a file path first.
         doEvaluateFormula(formula, _context);
         return _context.Shared.TouchedItemNames.ToArray();
      }

      public string EvaluateFormula(string formula, string filePath)
      {
         return doEvaluateFormula(formula, _context.SetFilePath(filePath));
      }

      private string doEvaluateFormula(string formula, LayoutScriptingContext context)
      {
         if (string.IsNullOrEmpty(formula))
            return formula;

         Number number;
         RgbColor color;

         // A leading @ skips color parsing, and Number's isSaneString also rejects a leading @, so
         // such formulas always reach the processor.
         if (!formula.StartsWith("@") && ColorTools.TryParseColor(out color, formula))
            return color.ToString();

         // For example, "12.5px" parses to a pixel Number and prints as "12px", because pixel
         // values are cast to int on output.
         if (NumberTools.TryParseNumber(out number, formula))
            return number.ToString();

         // The scripting needs invariant culture.
         var orig = Thread.CurrentThread.CurrentCulture;
         try
         {
            // The finally block restores the caller's culture even if the processor throws.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // A new processor is made per call, and its constructor checks the nesting depth.
            var processor = new LayoutScriptingProcessor(context);
            return processor.DoEvaluateFormula(formula, this);
         }
         finally
         {
            Thread.CurrentThread.CurrentCulture = orig;
         }
      }

      void IDisposable.Dispose()
      {
         // Because this is an explicit interface implementation, it runs only through an
         // IDisposable reference or a using statement.
         GC.SuppressFinalize(this);
         Cleanup();
      }
   }
}
