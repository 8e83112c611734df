/*
 * A processor that receives the macro plug-in to work with as its argument.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Macros {
    using NorvoFen.RuntimeBusinessLogic.Code.Rendering;

    public interface IProcessor {
        void DoProcess(IMacroPlugIn interpreter);
    }
}
