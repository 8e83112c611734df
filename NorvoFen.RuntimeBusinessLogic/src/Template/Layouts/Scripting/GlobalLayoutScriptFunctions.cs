/*
 * Exposes to layout scripts, through COM, a set of color, math, comparison and formatting
 * functions plus GetValue, which resolves another layout item by unique ID. Each function method
 * builds a fresh function object, names it, and returns its Calculate result, so no state survives
 * between calls. GetValue reads the shared LayoutScriptInformationCollection. For an item whose
 * formula contains script, a non-empty string user value is returned as is; otherwise the formula
 * is evaluated by a clone of the controller one level deeper. For a plain item, the user value or
 * the configured default is returned. Every looked-up ID is appended to the touched-names list
 * when one was supplied, and that list is passed down to nested evaluations.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems;
using NorvoFen.RuntimeBusinessLogic.Scripting;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting
{
    /// <summary>
    /// The lowercase public methods are the functions that formulas can call, and each of their
    /// names also appears in GlobalFunctionNames.
    /// </summary>
    [ComVisible( true )]
    public class GlobalLayoutScriptFunctions : IScriptObject
    {
        private readonly Layout _layout;
        /// <summary>
        /// This controller is used only as a template: doGetValue clones it for every nested
        /// formula instead of running on it, so the clone can build its interpreter at the deeper
        /// level.
        /// </summary>
        private readonly LayoutScriptController _scriptController;
        /// <summary>
        /// doGetValue looks items up here by unique ID, and the match ignores case.
        /// </summary>
        private readonly LayoutScriptInformationCollection _scriptInfos;

        /// <summary>
        /// This list may be null. When it is given, doGetValue appends each looked-up ID only if it
        /// is not already present, and passes the same list into nested evaluations so it gathers
        /// references from every depth.
        /// </summary>
        private readonly IList<string> _touchedItemNames;

        public GlobalLayoutScriptFunctions( Layout layout, LayoutScriptInformationCollection scriptInfos, LayoutScriptController scriptController, IList<string> touchedItemNames )
        {
            _layout = layout;
            _scriptInfos = scriptInfos;
            _scriptController = scriptController;
            _touchedItemNames = touchedItemNames;
        }

        /// <summary>
        /// Both script names return the same text, so the object answers to a single identifier.
        /// </summary>
        public string NameForScript
        {
            get { return "GlobalFunctions"; }
        }

        public string AlternativeNameForScript
        {
            get { return "GlobalFunctions"; }
        }

        /// <summary>
        /// contextLevel is the caller's nesting depth. A formula found through this lookup is
        /// evaluated at contextLevel + 1, so a lookup made at level 2 evaluates the referenced
        /// formula at level 3.
        /// </summary>
        public object GetValue( int contextLevel, string itemUniqueID )
        {
            return doGetValue( new LayoutScriptContext( contextLevel ), _touchedItemNames, itemUniqueID );
        }

        /// <summary>
        /// lighten, darken, grayscale, hex, percentage, round, increment and e hand their raw
        /// arguments to Calculate. Every other function packs its arguments with
        /// FunctionBase.MakeArguments first.
        /// </summary>
        public object lighten( object o1, object o2 )
        {
            var lf = new LightenFunction { Name = "lighten" };
            return lf.Calculate( o1, o2 );
        }

        public object darken( object o1, object o2 )
        {
            var df = new DarkenFunction { Name = "darken" };
            return df.Calculate( o1, o2 );
        }

        public object grayscale( object o1 )
        {
            var df = new GrayscaleFunction { Name = "grayscale" };
            return df.Calculate( o1 );
        }

        public object hex( object o1 )
        {
            var df = new HexFunction { Name = "hex" };
            return df.Calculate( o1 );
        }

        public object percentage( object o1 )
        {
            var df = new PercentageFunction { Name = "percentage" };
            return df.Calculate( o1 );
        }

        public object round( object o1 )
        {
            var df = new RoundFunction { Name = "round" };
            return df.Calculate( o1 );
        }

        public object increment( object o1 )
        {
            var df = new IncrementFunction { Name = "increment" };
            return df.Calculate( o1 );
        }

        public object add( object o1, object o2 )
        {
            var af = new AddFunction { Name = "add" };
            return af.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object mul( object o1, object o2 )
        {
            var mf = new MulFunction { Name = "mul" };
            return mf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object abs( object o1 )
        {
            var af = new AbsFunction { Name = "abs" };
            return af.Calculate( FunctionBase.MakeArguments( o1 ) );
        }

        public object ceil( object o1 )
        {
            var cf = new CeilFunction { Name = "ceil" };
            return cf.Calculate( FunctionBase.MakeArguments( o1 ) );
        }

        public object floor( object o1 )
        {
            var ff = new FloorFunction { Name = "floor" };
            return ff.Calculate( FunctionBase.MakeArguments( o1 ) );
        }

        /// <summary>
        /// Takes one to ten arguments and always forwards all ten slots to MakeArguments, whether
        /// the script filled them or not.
        /// </summary>
        public object formatstring( object o1, [ Optional ] object o2, [ Optional ] object o3, [ Optional ] object o4, [ Optional ] object o5, [ Optional ] object o6, [ Optional ] object o7, [ Optional ] object o8,
                                    [ Optional ] object o9, [ Optional ] object o10 )
        {
            var ft = new FormatStringFunction { Name = "formatstring" };
            return ft.Calculate( FunctionBase.MakeArguments( o1, o2, o3, o4, o5, o6, o7, o8, o9, o10 ) );
        }

        public object e( object o1 )
        {
            var sf = new StringFunction { Name = "e" };
            return sf.Calculate( o1 );
        }

        /// <summary>
        /// Only the first argument is required, so contrast accepts one to four values.
        /// </summary>
        public object contrast( object o1, [ Optional ] object o2, [ Optional ] object o3, [ Optional ] object o4 )
        {
            var cf = new ContrastFunction { Name = "contrast" };
            return cf.Calculate( FunctionBase.MakeArguments( o1, o2, o3, o4 ) );
        }

        public object red( object o1, [ Optional ] object o2 )
        {
            var rf = new RedFunction { Name = "red" };
            return rf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object green( object o1, [ Optional ] object o2 )
        {
            var gf = new GreenFunction { Name = "green" };
            return gf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        /// <summary>
        /// Both arguments are optional, so a script may call rnd with none.
        /// </summary>
        public object rnd( [ Optional ] object o1, [ Optional ] object o2 )
        {
            var rf = new RandomFunction { Name = "rnd" };
            return rf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object lt( object o1, object o2 )
        {
            var lt = new CompareLtFunction { Name = "lt" };
            return lt.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object eq( object o1, object o2 )
        {
            var eq = new CompareEqFunction { Name = "eq" };
            return eq.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object neq( object o1, object o2 )
        {
            var neq = new CompareNeqFunction { Name = "neq" };
            return neq.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object gt( object o1, object o2 )
        {
            var gt = new CompareGtFunction { Name = "gt" };
            return gt.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object gte( object o1, object o2 )
        {
            var gte = new CompareGteFunction { Name = "gte" };
            return gte.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object lte( object o1, object o2 )
        {
            var lte = new CompareLteFunction { Name = "lte" };
            return lte.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object blue( object o1, [ Optional ] object o2 )
        {
            var bf = new BlueFunction { Name = "blue" };
            return bf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object saturate( object o1, object o2 )
        {
            var sf = new SaturateFunction { Name = "saturate" };
            return sf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object desaturate( object o1, object o2 )
        {
            var df = new DesaturateFunction { Name = "desaturate" };
            return df.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        /// <summary>
        /// spin has no function object of its own and delegates to hue, so spin(x, y) and hue(x, y)
        /// return the same result.
        /// </summary>
        public object spin( object o1, object o2 )
        {
            return hue( o1, o2 );
        }

        public object complement( object o1 )
        {
            var cf = new ComplementFunction { Name = "complement" };
            return cf.Calculate( FunctionBase.MakeArguments( o1 ) );
        }

        public object alpha( object o1, [ Optional ] object o2 )
        {
            var af = new AlphaFunction { Name = "alpha" };
            return af.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object fade( object o1, [ Optional ] object o2 )
        {
            var ff = new FadeFunction { Name = "fade" };
            return ff.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object fadein( object o1, [ Optional ] object o2 )
        {
            var ffi = new FadeInFunction { Name = "fadein" };
            return ffi.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object fadeout( object o1, [ Optional ] object o2 )
        {
            var ffo = new FadeOutFunction { Name = "fadeout" };
            return ffo.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object hue( object o1, [ Optional ] object o2 )
        {
            var hf = new HueFunction { Name = "hue" };
            return hf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object saturation( object o1, [ Optional ] object o2 )
        {
            var sf = new SaturationFunction { Name = "saturation" };
            return sf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object lightness( object o1, [ Optional ] object o2 )
        {
            var lf = new LightnessFunction { Name = "lightness" };
            return lf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        /// <summary>
        /// light uses LightnessFunction, the same class as lightness, but sets its Name to "light".
        /// </summary>
        public object light( object o1, [ Optional ] object o2 )
        {
            var lf = new LightnessFunction { Name = "light" };
            return lf.Calculate( FunctionBase.MakeArguments( o1, o2 ) );
        }

        public object hsl( object o1, object o2, object o3 )
        {
            var hf = new HslFunction { Name = "hsl" };
            return hf.Calculate( FunctionBase.MakeArguments( o1, o2, o3 ) );
        }

        public object hsla( object o1, object o2, object o3, object o4 )
        {
            var haf = new HslaFunction { Name = "hsla" };
            return haf.Calculate( FunctionBase.MakeArguments( o1, o2, o3, o4 ) );
        }

        public object rgb( object o1, object o2, object o3 )
        {
            var rf = new RgbFunction { Name = "rgb" };
            return rf.Calculate( FunctionBase.MakeArguments( o1, o2, o3 ) );
        }

        /// <summary>
        /// The first two arguments are required and the last two are optional.
        /// </summary>
        public object rgba( object o1, object o2, [ Optional ] object o3, [ Optional ] object o4 )
        {
            var raf = new RgbaFunction { Name = "rgba" };
            return raf.Calculate( FunctionBase.MakeArguments( o1, o2, o3, o4 ) );
        }

        public object mix( object o1, object o2, [ Optional ] object o3 )
        {
            var mf = new MixFunction { Name = "mix" };
            return mf.Calculate( FunctionBase.MakeArguments( o1, o2, o3 ) );
        }

        /// <summary>
        /// Resolves one item for GetValue, and the branch taken depends on whether the item's
        /// configured formula passes ContainsScript.
        /// </summary>
        private object doGetValue( LayoutScriptContext context, IList<string> touchedItemNames, string itemUniqueID )
        {
            // All leading '@' characters are removed, so "@@Main" becomes "Main", while any '@'
            // later in the ID is kept.
            string uniqueID = itemUniqueID.TrimStart( '@' );
            // The ID is recorded before the lookup, so an ID that matches no item still appears in
            // the list.
            if( touchedItemNames != null && !touchedItemNames.Contains( uniqueID ) )
                touchedItemNames.Add( uniqueID );

            LayoutScriptInformation info = _scriptInfos.GetItemByUniqueID( uniqueID );
            // An unknown ID yields an empty string instead of null or an exception.
            if( info == null )
                return string.Empty;

            string formula = info.LayoutConfigItem.Formula;
            if( ContainsScript( formula ) )
            {
                // A user value counts only if it is a non-empty string. The `as string` cast turns
                // any non-string value into null, so a missing user item, a null value, an empty
                // string or a non-string value all lead to evaluating the formula.
                if( ( info.LayoutUserItem == null ) || ( info.LayoutUserItem.Value == null ) ||
                    string.IsNullOrEmpty( info.LayoutUserItem.Value as string ) )
                {
                    // The clone shares _scriptInfos but starts without an interpreter. The nested
                    // run therefore builds one at the new level and leaves the current interpreter
                    // untouched while it is still running.
                    LayoutScriptController scriptController = _scriptController.Clone();
                    // Each reference adds one level. DoEvaluateFormula throws once the level
                    // passes 30, so a chain of formulas that refer to each other, including a
                    // cycle, ends in that exception.
                    var newContext = new LayoutScriptContext( context.Level + 1 );
                    return scriptController.DoEvaluateFormula( formula, newContext, touchedItemNames );
                }
                else
                    return info.LayoutUserItem.Value;
            }
            else
            {
                // If a user item exists, its Value is returned even when that value is null. The
                // configured default is used only when there is no user item at all.
                if( info.LayoutUserItem != null )
                    return info.LayoutUserItem.Value;
                else
                    return info.LayoutConfigItem.DefaultValue;
            }
        }

        public static bool ContainsScript( object value )
        {
            if( value == null )
                return false;

            // Callers must pass a string or null, because any other type makes this cast throw
            // InvalidCastException.
            var s = ( string )value;
            if( string.IsNullOrEmpty( s ) || s.Trim().Length <= 0 )
                return false;

            if( s.IndexOf( '@' ) >= 0 )
                return true;

            // Only the first '(' and the first ')' are compared. "a(b)" passes, but in "x) (y" the
            // first ')' sits at index 1, before the '(' at index 3, so that test fails.
            int posOpening = s.IndexOf( '(' );
            int posClosing = s.IndexOf( ')' );
            if( posOpening >= 0 && posClosing > posOpening )
                return true;

            if( s.IndexOf( '\'' ) >= 0 )
                return true;

            return false;
        }

        /// <summary>
        /// Holds 42 names, each matching a public function method above. Adding or removing a
        /// function method means updating this list to keep the two in step.
        /// </summary>
        internal static readonly string[] GlobalFunctionNames = new[]
                                                                    {
                                                                        "lighten", "light", "grayscale", "darken", "desaturate", "saturate", "spin", "hue", "saturation", "lightness",
                                                                        "hsl", "contrast", "red", "green", "blue", "hsla", "alpha", "fade", "fadein", "fadeout", "rgba", "rgb", "mix",
                                                                        "complement", "abs", "add", "mul", "ceil", "floor", "formatstring", "hex", "increment", "percentage", "round",
                                                                        "e", "rnd", "lt", "eq", "neq", "gt", "gte", "lte"
                                                                    };
    }
}
