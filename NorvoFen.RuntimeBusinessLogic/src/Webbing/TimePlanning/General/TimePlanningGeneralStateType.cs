/*
 * States a time-planning item can have, each with a German Description label; None is the zero
 * default and its label is empty.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General
{
    public enum TimePlanningGeneralStateType
    {
        [Description("")]
        None = 0,

        [Description("Aktiv")]
        Active = 1,

        [Description("Deaktiviert")]
        Inactive = 2
    }
}
