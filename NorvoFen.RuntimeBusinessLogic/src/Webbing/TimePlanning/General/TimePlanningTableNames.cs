/*
 * Table names for time-planning storage, held as compile-time constants; the class has default
 * internal access, so only this assembly can use them.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General
{
    static class TimePlanningTableNames
    {
        public const string UserNotifies = "TimePlanningUserNotifies";

        public const string Reminders = "TimePlanningReminders";
    }
}
