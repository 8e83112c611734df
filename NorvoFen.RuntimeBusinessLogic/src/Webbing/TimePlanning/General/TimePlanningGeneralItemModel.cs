using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.Reminders;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General
{
    /// <summary>
    /// General model for all kinds of items for time planning.
    /// </summary>
    public sealed class TimePlanningGeneralItemModel
    {
        /// <summary>
        /// Together with Type, this identifies the item in notification records.
        /// </summary>
        public int ID { get; set; }
        public string Title { get; set; }
        public TimePlanningGeneralItemType Type { get; set; }
        public TimePlanningGeneralStateType State { get; set; }
        /// <summary>
        /// For reminders only ValidFrom counts toward being due; types P and T use both bounds.
        /// </summary>
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
    }
}
