/*
 * Kinds of time-planned items, each with a German Description label; Page is 0 here but 4 in
 * DeletedItemType, so the values don't carry over between the two enums.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General
{
    public enum TimePlanningGeneralItemType
    {
        [Description("Seite")]
        Page = 0,

        [Description("Artikel")]
        Article = 1,

        [Description("Erinnerung")]
        Reminder = 2
    }
}
