/*
 * Carries the data for a build event: the web project, a flag saying whether the whole project is
 * built, and a collection of page IDs. All three are set once in the constructor and exposed
 * through read-only properties.
 */
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Macros
{
    public class EventArgsBuilding : EventArgsBase
    {
        #region ** fields

        private readonly WebProject _webProject;
        private readonly bool _buildAll;
        private readonly IntCollection _pageIDs;

        #endregion

        public EventArgsBuilding(WebProject webProject, bool buildAll, IntCollection pageIDs)
        {
            _webProject = webProject;
            _buildAll = buildAll;
            _pageIDs = pageIDs;
        }

        public WebProject WebProject
        {
            get { return _webProject; }
        }

        public bool BuildAll
        {
            get { return _buildAll; }
        }

        public IntCollection PageIDs
        {
            get { return _pageIDs; }
        }
    }
}
