/*
 * Callback contract that turns an escaped input string into its unescaped form.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;

public interface IInterpreterUser
{
	string OnUnescape(string input);
}
