/*
 * Reuses the project, build-all flag and page IDs of EventArgsBuilding unchanged; it adds no
 * members of its own, only a distinct type.
 */
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Macros
{
    public class EventArgsBuilt : EventArgsBuilding
    {
        public EventArgsBuilt(WebProject webProject, bool buildAll, IntCollection pageIDs) :
            base(webProject, buildAll, pageIDs)
        {
        }
    }
}
