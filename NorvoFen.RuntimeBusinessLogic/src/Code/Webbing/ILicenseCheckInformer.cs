/*
 * License checks on the active object count and the page count; one overload also takes a number
 * of pages to add.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing
{
    public interface ILicenseCheckInformer
    {
        void CheckInformHasModuleLicenseCodeActiveObjectCount();
        void CheckInformHasModuleLicenseCodePageCount();
        void CheckInformHasModuleLicenseCodePageCount( int addPagesCount );
    }
}
