/*
 * Specializes the base used-fonts controller only by supplying the key "temporaryUsedWebFonts".
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage
{
    public sealed class TemporaryUsedFontsController : BaseUsedFontsController
    {
        public TemporaryUsedFontsController(WebProject webProject) : base(webProject)
        {
        }

        protected override string Key => "temporaryUsedWebFonts";
    }
}
