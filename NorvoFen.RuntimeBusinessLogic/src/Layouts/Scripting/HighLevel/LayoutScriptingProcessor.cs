/*
 * Runs one formula through a new LayoutScriptingInterpreter on a given context. It checks the
 * nesting depth and calls CheckCreateScriptingInformations with the calling controller first. A
 * blank or whitespace-only formula is returned unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Supplemental;

#pragma warning disable 618

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel
{
   internal sealed class LayoutScriptingProcessor
   {
      private readonly LayoutScriptingContext _context;

      public LayoutScriptingProcessor(LayoutScriptingContext context)
      {
         context.CheckNestingDepth();
         _context = context;
      }

      internal string DoEvaluateFormula(string formula, LayoutScriptingController sc)
      {
         if (string.IsNullOrEmpty(formula) || formula.Trim().Length <= 0)
            return formula;

         // The depth is checked here as well as in the constructor.
         _context.CheckNestingDepth();
         _context.CheckCreateScriptingInformations(sc);

         var interpreter = new LayoutScriptingInterpreter();
         var result = interpreter.Run(_context, formula);
         // The counter rises only when Run returns, so a thrown exception skips it.
         _context.Shared.Statistics.ScriptEngineCallCount ++;
         return result;
      }
   }
}
