// Stand-in for the maker's Ralvenor.EnterpriseLibrary (Cancelable): the progress callback of long operations.
using System;

namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    /// <summary>
    /// Called while an operation runs; answering <see cref="CancelMode.Cancel"/> stops it.
    /// </summary>
    public delegate CancelMode Cancelable(EventArgs args = null);
}
