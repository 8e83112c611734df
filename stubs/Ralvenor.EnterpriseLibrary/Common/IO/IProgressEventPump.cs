// Stand-in for the maker's Ralvenor.EnterpriseLibrary (IProgressEventPump): receives the progress events of long operations.
using System;

namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    public interface IProgressEventPump
    {
        void OnProgress(object sender, EventArgs args);
    }
}
