/*
 * Decides for a general time planning item whether it is due now and whether a notified mark
 * already exists for it.
 */
using System;
using System.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.UserNotify
{
    public sealed class TimePlanningUserNotifyManager
    {
        DirectoryInfo _projectBaseFolderPath;

        public TimePlanningUserNotifyManager(DirectoryInfo projectBaseFolderPath)
        {
            _projectBaseFolderPath = projectBaseFolderPath;
        }

        public bool WasNotified(TimePlanningGeneralItemModel item)
        {
            // The item's ID and Type serve as ForeignId and ForeignType, and a fresh controller
            // opens the database for each call.
            var r = new TimePlanningUserNotifyController(_projectBaseFolderPath).GetForReminderByForeign(item.ID, item.Type);
            return r != null;
        }

        /// <summary>
        /// Page and Article are due when at least one bound counts as valid for
        /// DateTimeHelper.IsDateValid and now lies within ValidFrom to ValidTo inclusive. Reminder
        /// is due once ValidFrom has passed, and ValidTo is ignored. Example: an article valid from
        /// yesterday to tomorrow is due. Any other Type throws ArgumentOutOfRangeException.
        /// </summary>
        public static bool IsDue(TimePlanningGeneralItemModel item)
        {
            bool r;
            switch (item.Type)
            {
                case TimePlanningGeneralItemType.Page:
                case TimePlanningGeneralItemType.Article:
                    r = (DateTimeHelper.IsDateValid(item.ValidFrom) || DateTimeHelper.IsDateValid(item.ValidTo)) && 
                        item.ValidFrom <= DateTime.Now && item.ValidTo >= DateTime.Now;
                    break;
                case TimePlanningGeneralItemType.Reminder:
                    r = item.ValidFrom <= DateTime.Now;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Every decision is logged with the item's dump before it is returned.
            LogAndTraceHelper.LogInfo($"Time planning item „{item.Dump()}“ is due = „{r}“.");

            return r;
        }
    }
}
