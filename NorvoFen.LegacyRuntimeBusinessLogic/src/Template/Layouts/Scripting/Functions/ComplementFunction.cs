using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    /// <summary>
    /// Calculates the complement of an HSL color: it rotates the Hue by PI.
    /// </summary>
    internal class ComplementFunction : HslColorFunctionBase
    {
        /// <summary>
        /// Calculates the specified expression.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);

            HslColor hslValue = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
            // Hue is on a 0–1 scale here, so adding 0.5 is a half turn: a hue of 0.2 becomes 0.7.
            hslValue.Hue += 0.5d;
            return hslValue;
        }
    }
}
