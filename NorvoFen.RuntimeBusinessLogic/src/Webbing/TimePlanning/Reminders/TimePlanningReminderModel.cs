/*
 * Reminder record kept in the LiteDB collection "TimePlanningReminders" and keyed by Id, with a
 * primary and a secondary association pair that can each be queried.
 */
using LiteDB;
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.Reminders
{
    public sealed class TimePlanningReminderModel
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Storing a reminder with a changed Due clears its notified marks.
        /// </summary>
        public DateTime Due { get; set; }
        public string Title { get; set; }
        public string Remarks { get; set; }
        public TimePlanningReminderAssociationType AssociationType { get; set; }
        public int AssociationId { get; set; }
        public TimePlanningReminderAssociationType SecondaryAssociationType { get; set; }
        public int SecondaryAssociationId { get; set; }
    }
}
