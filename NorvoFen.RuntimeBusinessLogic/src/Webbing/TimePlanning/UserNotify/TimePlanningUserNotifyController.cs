/*
 * Keeps the user-notified marks in the "TimePlanningUserNotifies" collection of the supplemental
 * database located from the project base folder. Each method opens and disposes that database on
 * its own. Marks are read and deleted by the pair of foreign id and item type, and StoreNotified
 * stamps and upserts them.
 */
using System;
using System.Collections.Generic;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General;
using LiteDB;
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.UserNotify
{
    public sealed class TimePlanningUserNotifyController
    {
        DirectoryInfo _projectBaseFolderPath;
        readonly WebProject _project;

        public TimePlanningUserNotifyController(DirectoryInfo projectBaseFolderPath)
        {
            this._projectBaseFolderPath = projectBaseFolderPath;
        }

        /// <summary>
        /// Returns the first mark for the item, or null when it was never marked; WasNotified tests
        /// exactly that null.
        /// </summary>
        public TimePlanningUserNotifiedModel GetForReminderByForeign(int foreignId, TimePlanningGeneralItemType foreignType)
        {
            using var supplementalDatabase = SupplementalDatabaseStorageHelper.GetSupplementalDatabase(_project, _projectBaseFolderPath);
            var col = supplementalDatabase.Database.GetCollection<TimePlanningUserNotifiedModel>("TimePlanningUserNotifies");
            var r = col.FindOne(m => m.ForeignId == foreignId && m.ForeignType == foreignType);
            return r;
        }

        public void DeleteForReminderByForeign(int foreignId, TimePlanningGeneralItemType foreignType)
        {
            using var supplementalDatabase = SupplementalDatabaseStorageHelper.GetSupplementalDatabase(_project, _projectBaseFolderPath);
            var col = supplementalDatabase.Database.GetCollection<TimePlanningUserNotifiedModel>("TimePlanningUserNotifies");
            // Removes every mark for the item, so repeated marks for the same item are all
            // cleared.
            col.DeleteMany(m => m.ForeignId == foreignId && m.ForeignType == foreignType);
        }

        public void StoreNotified(IEnumerable<TimePlanningUserNotifiedModel> models)
        {
            using var supplementalDatabase = SupplementalDatabaseStorageHelper.GetSupplementalDatabase(_project, _projectBaseFolderPath);
            var col = supplementalDatabase.Database.GetCollection<TimePlanningUserNotifiedModel>("TimePlanningUserNotifies");
            foreach (var model in models)
            {
                // Overwrites NotifiedAt with the local current time for each model, whatever the
                // caller set, on the caller's own instances.
                model.NotifiedAt = DateTime.Now;
                // All models are written through the one open database.
                col.Upsert(model);
            }
        }
    }
}
