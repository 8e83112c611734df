namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    /// <summary>
    /// Common base for functions that read or shift a color's HSL components.
    /// </summary>
    internal abstract class HslColorFunctionBase : ColorFunctionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HslColorFunctionBase"/> class.
        /// </summary>
        protected HslColorFunctionBase()
        {          
        }
    }
}
