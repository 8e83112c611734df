/*
 * What a time-planning reminder can be linked to; None at 0 is the default, and Article and Page
 * are numbered in reverse order from TimePlanningGeneralItemType.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.Reminders
{
    public enum TimePlanningReminderAssociationType
    {
        None = 0,

        Article = 1,

        Page = 2
    }
}
