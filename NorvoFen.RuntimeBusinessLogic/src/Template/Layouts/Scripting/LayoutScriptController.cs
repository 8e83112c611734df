/*
 * Evaluates layout formula strings. A formula that parses as a whole color or number comes back
 * through that value's ToString; anything else runs through a LayoutScriptInterpreter under the
 * invariant culture, and the thread's culture is restored afterwards. The item collection and the
 * interpreter are created lazily and kept, but passing a touched-names list rebuilds the
 * interpreter. Nested evaluations run on a Clone, which shares the item collection and builds its
 * own interpreter, and any depth above 30 throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting
{
    public sealed class LayoutScriptController : IInterpreterUser
    {
        /// <summary>
        /// Level 30 still runs, and level 31 throws.
        /// </summary>
        private const int MaxLevel = 30;

        private readonly LayoutScriptContext _context;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly Layout _layout;
        private LayoutScriptInterpreter _interpreter;
        private LayoutScriptInformationCollection _scriptInfos;

        public LayoutScriptController( IRuntimeBusinessLogicHost host, Layout layout, LayoutScriptContext context )
        {
            _host = host;
            _layout = layout;
            _context = context;
        }

        public LayoutScriptController( IRuntimeBusinessLogicHost host, Layout layout )
            : this( host, layout, new LayoutScriptContext( 0 ) )
        {}

        #region IInterpreterUser Members

        string IInterpreterUser.OnUnescape( string input )
        {
            return input;
        }

        #endregion

        /// <summary>
        /// Runs the formula only to collect the item IDs it references, and the result string is
        /// discarded. A formula that parses as a plain color or number returns an empty array,
        /// because no script runs.
        /// </summary>
        public string[] GetAffectedItemNames( string formula )
        {
            var touchedItemNames = new List<string>();
            doEvaluateFormula( formula, touchedItemNames );
            return touchedItemNames.ToArray();
        }

        /// <summary>
        /// Passes null, so after the first call this keeps reusing the cached interpreter.
        /// </summary>
        public string EvaluateFormula( string formula )
        {
            return doEvaluateFormula( formula, null );
        }

        private string doEvaluateFormula( string formula, IList<string> touchedItemNames )
        {
            if( string.IsNullOrEmpty( formula ) )
                return formula;

            // 1. Farbe
            RgbColor color;
            // A literal color, and then a literal number, short-circuits the interpreter entirely.
            if( ColorTools.TryParseColor( out color, formula ) )
                return color.ToString();

            // 2. Float/Int
            Number number;
            if( NumberTools.TryParseNumber( out number, formula ) )
                return number.ToString();

            // 3. Skript parsen
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Script evaluation runs under InvariantCulture, so numbers are read and written
                // with invariant formatting whatever the thread's culture is.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                string result = DoEvaluateFormula( formula, _context, touchedItemNames );
                return result;
            }
            finally
            {
                // The finally block restores the culture even when evaluation throws, including
                // the too-deep exception.
                Thread.CurrentThread.CurrentCulture = ci;
            }
        }

        /// <summary>
        /// This is the shared entry for top-level and nested runs. An empty or whitespace-only
        /// formula is returned unchanged, before any level check.
        /// </summary>
        internal string DoEvaluateFormula( string formula, LayoutScriptContext context, IList<string> touchedItemNames )
        {
            if( string.IsNullOrEmpty( formula ) || formula.Trim().Length <= 0 )
                return formula;

            checkThrowLevel( context.Level );

            // Built on first use with items of every visibility and then kept. Clone hands the
            // same instance to nested controllers, so it is not rebuilt at each level.
            if( _scriptInfos == null )
                _scriptInfos = new LayoutScriptInformationCollection( _layout, LayoutElementVisibility.All );

            // The interpreter keeps the depth it was first given and is built anew whenever a
            // touched-names list is passed. Later calls on the same controller reuse the depth,
            // which is why nested levels use a clone.
            if( _interpreter == null || touchedItemNames != null )
                _interpreter = new LayoutScriptInterpreter( _layout, _scriptInfos, this, _host, this, new LayoutScriptContext( context.Level ), touchedItemNames );

            _interpreter.SetTextToRun( formula );
            string result = _interpreter.Run();
            return result;
        }

        private static void checkThrowLevel( int level )
        {
            if( level > MaxLevel )
                throw new Exception( string.Format( WebProjectImportResources.LayoutFormulaNestedTooDeep, level ) );
        }

        /// <summary>
        /// The clone keeps this controller's original _context. The nesting depth of a nested run
        /// comes from the context argument passed to DoEvaluateFormula instead.
        /// </summary>
        public LayoutScriptController Clone()
        {
            return new LayoutScriptController( _host, _layout, _context ) { _scriptInfos = _scriptInfos };
        }
    }
}
