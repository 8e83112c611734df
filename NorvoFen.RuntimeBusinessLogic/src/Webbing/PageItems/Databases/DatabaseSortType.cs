/*
 * Sort orders for databases, with explicit values 0, 1 and 2.
 */
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases
{
    public enum DatabaseSortType
    {
        Ascending = 0,
        Descending = 1,
        Manually = 2,
    }
}
