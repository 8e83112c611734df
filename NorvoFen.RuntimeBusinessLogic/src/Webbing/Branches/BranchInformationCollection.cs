/*
 * A plain list of branch descriptions, with no members of its own.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Branches
{
    public class BranchInformationCollection : List<BranchInformation>
    {
    }
}
