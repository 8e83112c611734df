/*
 * Supplies the functions that layout formulas call once they run in the script engine. A subclass
 * instance is registered as the host object "lessContext", and the formula builder rewrites every
 * name in GlobalFunctionNames, and also the $( and @name forms, into lessContext calls. Each
 * colour, math, comparison and string function builds a fresh function object, gives it a name and
 * forwards its arguments to Calculate, so no state carries over between calls. Only value reads
 * the shared context: it resolves a layout item and, when that item's formula is itself a script,
 * evaluates it in a child context that shares the same Shared state.
 */
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;

public class GlobalLayoutScriptingFunctions
{
    /// <summary>
    /// The context is kept for the object's whole life; value reads its Shared state and the
    /// subclass writes into its result buffer.
    /// </summary>
    public GlobalLayoutScriptingFunctions(LayoutScriptingContext context)
    {
        this.Context = context;
    }

    protected LayoutScriptingContext Context { get; }

    #region public method(

    public object value(string itemUniqueID)
    {
        return doGetValue(itemUniqueID);
    }

    /// <summary>
    /// PrepareFormula rewrites each of these names followed by "(" into lessContext.name(, so every
    /// entry needs a public method of the same name on this class, as each one now has. value is
    /// not listed because the $( and @ rewrites reach it instead.
    /// </summary>
    internal static readonly string[] GlobalFunctionNames =
    [
        "lighten",
        "light",
        "grayscale",
        "darken",
        "desaturate",
        "saturate",
        "spin",
        "hue",
        "saturation",
        "lightness",
        "hsl",
        "contrast",
        "red",
        "green",
        "blue",
        "hsla",
        "alpha",
        "fade",
        "fadein",
        "fadeout",
        "rgba",
        "rgb",
        "mix",
        "complement",
        // Extensions
        "abs",
        "add",
        "mul",
        "ceil",
        "floor",
        "formatstring",
        "hex",
        "increment",
        "percentage",
        "round",
        "e", // externalize
        "rnd", // random
        "lt",
        "eq",
        "neq",
        "gt",
        "gte",
        "lte",
        "left",
        "right",
        "len",
    ];

    #endregion

    #region public method(n)
    /// <summary>
    /// This method and the next six, and also e, pass their values straight into Calculate's params
    /// array; the others build the array with FunctionBase.MakeArguments.
    /// </summary>
    public object lighten(object o1, object o2)
    { return new LightenFunction { Name = "lighten" }.Calculate(o1, o2); }
    public object darken(object o1, object o2)
    { return new DarkenFunction { Name = "darken" }.Calculate(o1, o2); }
    public object grayscale(object o1)
    { return new GrayscaleFunction { Name = "grayscale" }.Calculate(o1); }
    public object hex(object o1)
    { return new HexFunction { Name = "hex" }.Calculate(o1); }
    public object percentage(object o1)
    { return new PercentageFunction { Name = "percentage" }.Calculate(o1); }
    public object round(object o1)
    { return new RoundFunction { Name = "round" }.Calculate(o1); }
    public object increment(object o1)
    { return new IncrementFunction { Name = "increment" }.Calculate(o1); }
    public object add(object o1, object o2)
    { return new AddFunction { Name = "add" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object mul(object o1, object o2)
    { return new MulFunction { Name = "mul" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object abs(object o1)
    { return new AbsFunction { Name = "abs" }.Calculate(FunctionBase.MakeArguments([o1])); }
    public object ceil(object o1)
    { return new CeilFunction { Name = "ceil" }.Calculate(FunctionBase.MakeArguments([o1])); }
    public object floor(object o1)
    { return new FloorFunction { Name = "floor" }.Calculate(FunctionBase.MakeArguments([o1])); }
    /// <summary>
    /// Accepts up to ten values; the optional ones default to null and all ten go to MakeArguments,
    /// which decides what becomes of the unused slots.
    /// </summary>
    public object formatstring(object o1, object o2 = null, object o3 = null, object o4 = null, object o5 = null, object o6 = null, object o7 = null, object o8 = null, object o9 = null, object o10 = null)
    { return new FormatStringFunction { Name = "formatstring" }.Calculate(FunctionBase.MakeArguments([o1, o2, o3, o4, o5, o6, o7, o8, o9, o10])); }
    /// <summary>
    /// A null argument arrives as a one-element array holding null, which StringFunction turns into
    /// an empty string.
    /// </summary>
    public object e(object o1)
    { return new StringFunction { Name = "e" }.Calculate(o1); }
    public object contrast(object o1, object o2 = null, object o3 = null, object o4 = null)
    { return new ContrastFunction { Name = "contrast" }.Calculate(FunctionBase.MakeArguments([o1, o2, o3, o4])); }
    public object red(object o1, object o2 = null)
    { return new RedFunction { Name = "red" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object green(object o1, object o2 = null)
    { return new GreenFunction { Name = "green" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object rnd(object o1 = null, object o2 = null)
    { return new RandomFunction { Name = "rnd" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object lt(object o1, object o2)
    { return new CompareLtFunction { Name = "lt" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object eq(object o1, object o2)
    { return new CompareEqFunction { Name = "eq" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object neq(object o1, object o2)
    { return new CompareNeqFunction { Name = "neq" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object gt(object o1, object o2)
    { return new CompareGtFunction { Name = "gt" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object gte(object o1, object o2)
    { return new CompareGteFunction { Name = "gte" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object lte(object o1, object o2)
    { return new CompareLteFunction { Name = "lte" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object left(object o1, object o2)
    { return new LeftFunction { Name = "left" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object right(object o1, object o2)
    { return new RightFunction { Name = "right" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object len(object o1)
    { return new LenFunction { Name = "len" }.Calculate(FunctionBase.MakeArguments([o1])); }
    public object blue(object o1, object o2 = null)
    { return new BlueFunction { Name = "blue" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object saturate(object o1, object o2)
    { return new SaturateFunction { Name = "saturate" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object desaturate(object o1, object o2)
    { return new DesaturateFunction { Name = "desaturate" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    /// <summary>
    /// spin has no function class of its own: it forwards to hue, so spin(c, x) runs HueFunction
    /// under the name "hue".
    /// </summary>
    public object spin(object o1, object o2)
    { return this.hue(o1, o2); }
    public object complement(object o1)
    { return new ComplementFunction { Name = "complement" }.Calculate(FunctionBase.MakeArguments([o1])); }
    public object alpha(object o1, object o2 = null)
    { return new AlphaFunction { Name = "alpha" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object fade(object o1, object o2 = null)
    { return new FadeFunction { Name = "fade" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object fadein(object o1, object o2 = null)
    { return new FadeInFunction { Name = "fadein" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object fadeout(object o1, object o2 = null)
    { return new FadeOutFunction { Name = "fadeout" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object hue(object o1, object o2 = null)
    { return new HueFunction { Name = "hue" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object saturation(object o1, object o2 = null)
    { return new SaturationFunction { Name = "saturation" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object lightness(object o1, object o2 = null)
    { return new LightnessFunction { Name = "lightness" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    /// <summary>
    /// light is an alias of lightness, sharing LightnessFunction but named "light".
    /// </summary>
    public object light(object o1, object o2 = null)
    { return new LightnessFunction { Name = "light" }.Calculate(FunctionBase.MakeArguments([o1, o2])); }
    public object hsl(object o1, object o2, object o3)
    { return new HslFunction { Name = "hsl" }.Calculate(FunctionBase.MakeArguments([o1, o2, o3])); }
    public object hsla(object o1, object o2, object o3, object o4)
    { return new HslaFunction { Name = "hsla" }.Calculate(FunctionBase.MakeArguments([o1, o2, o3, o4])); }
    public object rgb(object o1, object o2, object o3)
    { return new RgbFunction { Name = "rgb" }.Calculate(FunctionBase.MakeArguments([o1, o2, o3])); }
    public object rgba(object o1, object o2, object o3 = null, object o4 = null)
    { return new RgbaFunction { Name = "rgba" }.Calculate(FunctionBase.MakeArguments([o1, o2, o3, o4])); }
    public object mix(object o1, object o2, object o3 = null)
    { return new MixFunction { Name = "mix" }.Calculate(FunctionBase.MakeArguments([o1, o2, o3])); }
    #endregion

    private object doGetValue(string itemUniqueID)
    {
        // TrimStart removes every leading '@', so "@accent" and "@@accent" both look up "accent";
        // the builder passes the matched @name with its '@' still attached.
        string name = itemUniqueID.TrimStart('@');
        // Each requested name is recorded once, even when the lookup below fails, and the list
        // lives on Shared, so reads from nested evaluations land in the same list.
        if (!Context.Shared.TouchedItemNames.Contains(name))
        {
            Context.Shared.TouchedItemNames.Add(name);
        }

        // The collection may not exist yet; the null-conditional makes that case behave like an
        // unknown item.
        LayoutScriptingInformation? info = Context.Shared.ScriptingInformations?.GetItemByUniqueID(name);
        if (info == null)
        {
            return string.Empty;
        }

        // A null formula goes on to containsScript, which returns false, so the item is read as a
        // plain value.
        string formula = info.LayoutConfigItem?.Formula!;
        if (containsScript(formula))
        {
            if (string.IsNullOrEmpty(info.LayoutUserItem?.Value))
            {
                // The child links back through ParentContext, which CheckNestingDepth counts, and
                // shares Shared, so the same engine, touched-name list and item collection serve
                // the nested run; it gets its own result buffer.
                var ip = new LayoutScriptingProcessor(Context.CloneAsChild());
                using var sc = new LayoutScriptingController(this.Context.Layout,
                                                this.Context.Variant,
                                                this.Context.Shared.ScriptEngine);

                // The controller is disposed when this branch returns, after the evaluation has
                // finished.
                object scriptResult = ip.DoEvaluateFormula(formula, sc);
                return scriptResult.GetAsRealType();
            }

            return info.LayoutUserItem.Value.GetAsRealType();
        }

        // A user item whose value is null or empty is still chosen over the default here; the
        // default is used only when no user item exists.
        return (info.LayoutUserItem == null
                    ? info.LayoutConfigItem?.DefaultValue
                    : info.LayoutUserItem.Value)
            .GetAsRealType();
    }

    /// <summary>
    /// Decides whether a formula must run as script rather than be used as a literal. It is true
    /// when the text holds '@', has its first '(' before its first ')', or holds a single quote.
    /// Examples: "12px" gives false, "rgb(1,2,3)" true, "a)b(" false, "'x'" true.
    /// </summary>
    private static bool containsScript(object value)
    {
        if (value == null)
        {
            return false;
        }

        // The hard cast requires a string; the only caller passes the formula text.
        var str = (string)value;
        // Null, empty and whitespace-only text count as no script.
        if (string.IsNullOrEmpty(str) || str.Trim().Length <= 0)
        {
            return false;
        }

        if (str.Contains('@'))
        {
            return true;
        }

        int indexOpen = str.IndexOf('(');
        int indexClose = str.IndexOf(')');
        // && binds tighter than ||, so the quote test stands on its own beside the bracket-pair
        // test.
        return indexOpen >= 0 && indexClose > indexOpen || str.Contains('\'');
    }
}
