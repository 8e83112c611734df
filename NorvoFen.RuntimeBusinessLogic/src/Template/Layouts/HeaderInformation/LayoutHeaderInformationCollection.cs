/*
 * Names a plain list of layout header objects and adds no members.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation
{
    public class LayoutHeaderInformationCollection : List<LayoutHeaderInformation>
    {
    }
}
