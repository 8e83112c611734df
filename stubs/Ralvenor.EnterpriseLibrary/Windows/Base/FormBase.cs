// Stand-in for the maker's Ralvenor.EnterpriseLibrary (FormBase): the library's base window, a WinForms Form.
using System.Windows.Forms;

namespace Ralvenor.EnterpriseLibrary.Windows.Base
{
    public class FormBase : Form
    {
    }
}
