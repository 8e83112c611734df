/*
 * Parameterless delegate whose bool result answers whether to cancel.
 */
namespace NorvoFen.RuntimeBase.ThreadPooling;

public delegate bool WantCancelDelegate();
