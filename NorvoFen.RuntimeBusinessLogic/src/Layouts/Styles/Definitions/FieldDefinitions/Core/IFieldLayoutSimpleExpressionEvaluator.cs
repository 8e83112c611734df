/*
 * Evaluates an expression string to an untyped object for field layout.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

public interface IFieldLayoutSimpleExpressionEvaluator
{
    object Evaluate(string expression);
}
