/*
 * Factory contract for creating new template projects; each implementer decides how a new
 * TemplateProject is built and set up before it is returned.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;

using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Data.Sql;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template
{
    public interface ITemplateEnvironment
    {
        TemplateProject ManufactureNewTemplateProject();
    }
}
