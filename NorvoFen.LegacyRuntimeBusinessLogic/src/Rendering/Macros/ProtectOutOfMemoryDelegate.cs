/*
 * Parameterless callback with no result, declared as a delegate type.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros;

public delegate void ProtectOutOfMemoryDelegate();
