// The project's own list of layout variants (LayoutSnapshot), as the snapshot manager and the layouts return them.
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots
{
    public class LayoutSnapshotCollection : List<LayoutSnapshot>
    {
    }
}
