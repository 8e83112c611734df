/*
 * Mark recording when the user was notified about a time planning item, stored in
 * "TimePlanningUserNotifies" and found by ForeignId plus ForeignType.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.UserNotify
{
    public sealed class TimePlanningUserNotifiedModel
    {
        public int Id { get; set; }
        public DateTime NotifiedAt { get; set; }
        public int ForeignId { get; set; }
        public TimePlanningGeneralItemType ForeignType { get; set; }
    }
}
