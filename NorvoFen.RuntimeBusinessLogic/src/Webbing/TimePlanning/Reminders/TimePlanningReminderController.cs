/*
 * Reads, deletes and stores reminder records in the "TimePlanningReminders" collection of the
 * project's supplemental LiteDB database. Every method opens that database through
 * SupplementalDatabaseStorageHelper inside ZspSimpleFileAccessProtector.Protect, works on the
 * collection and disposes the database before it returns, so no handle is kept between calls.
 * Lookups go by Id, by the primary association (first match only) or by the secondary association
 * (all matches). Storing a reminder whose due time has changed also clears its user-notified marks
 * through TimePlanningUserNotifyController.
 */
using JetBrains.Annotations;
using LiteDB;
using System.Linq;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.UserNotify;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.Reminders
{
    public sealed class TimePlanningReminderController
    {
        /// <summary>
        /// Project whose supplemental database holds the reminders; it also supplies BaseFolderPath
        /// for the notify controller in StoreReminder.
        /// </summary>
        WebProject _project;

        public TimePlanningReminderController(WebProject project)
        {
            _project = project;
        }

        /// <summary>
        /// Returns every stored reminder as an array, which is empty when the collection is empty.
        /// ToArray runs inside the using block, so the results are read before the database is
        /// disposed.
        /// </summary>
        public TimePlanningReminderModel[] GetAllReminders()
        {
            return ZspSimpleFileAccessProtector.Protect(() =>
            {
                using var supplementalDatabase = SupplementalDatabaseStorageHelper.GetSupplementalDatabase(_project);
                var coll = supplementalDatabase.Database.GetCollection<TimePlanningReminderModel>("TimePlanningReminders");
                return coll.FindAll().ToArray();
            });
        }

        public TimePlanningReminderModel GetReminderByID(int id)
        {
            return ZspSimpleFileAccessProtector.Protect(() =>
            {
                using var supplementalDatabase = SupplementalDatabaseStorageHelper.GetSupplementalDatabase(_project);
                var coll = supplementalDatabase.Database.GetCollection<TimePlanningReminderModel>("TimePlanningReminders");
                // FindOne gives null when no reminder has this id.
                var remind = coll.FindOne(i => i.Id == id);
                return remind;
            });
        }

        public void DeleteReminderByID(int id)
        {
            ZspSimpleFileAccessProtector.Protect(() =>
            {
                using var supplementalDatabase = SupplementalDatabaseStorageHelper.GetSupplementalDatabase(_project);
                var coll = supplementalDatabase.Database.GetCollection<TimePlanningReminderModel>("TimePlanningReminders");
                // DeleteMany removes every match; an unknown id removes nothing.
                coll.DeleteMany(i => i.Id == id);
            });
        }

        /// <summary>
        /// Returns one reminder, the first that matches both the association id and the type, or
        /// null when none match.
        /// </summary>
        public TimePlanningReminderModel GetRemindersByAssociaton(int associationId, TimePlanningReminderAssociationType associationType)
        {
            return ZspSimpleFileAccessProtector.Protect(() =>
            {
                using var supplementalDatabase = SupplementalDatabaseStorageHelper.GetSupplementalDatabase(_project);
                var coll = supplementalDatabase.Database.GetCollection<TimePlanningReminderModel>("TimePlanningReminders");
                var remind = coll.FindOne(i => i.AssociationId == associationId && i.AssociationType == associationType);
                return remind;
            });
        }

        /// <summary>
        /// Returns every reminder that matches both secondary fields; the array is empty when none
        /// match.
        /// </summary>
        public TimePlanningReminderModel[] GetRemindersBySecondaryAssociation(int secondaryAssociationId, TimePlanningReminderAssociationType secondaryAssociationType)
        {
            return ZspSimpleFileAccessProtector.Protect(() =>
            {
                using var supplementalDatabase = SupplementalDatabaseStorageHelper.GetSupplementalDatabase(_project);
                var coll = supplementalDatabase.Database.GetCollection<TimePlanningReminderModel>("TimePlanningReminders");
                var remind = coll.Find(i => i.SecondaryAssociationId == secondaryAssociationId && i.SecondaryAssociationType == secondaryAssociationType).ToArray();
                return remind;
            });
        }

        /// <summary>
        /// Inserts or updates the reminder by Id and returns the same instance. Example: a stored
        /// reminder with Id 7 due at 9:00 is saved again due at 10:00, so resetNotifiedFlag becomes
        /// true and the notified marks for reminder 7 are dropped. Saving it with the same due time
        /// keeps them.
        /// </summary>
        [NotNull]
        public TimePlanningReminderModel StoreReminder([NotNull]TimePlanningReminderModel model)
        {
            // Set inside the lambda and read after Protect has returned.
            var resetNotifiedFlag = false;
            ZspSimpleFileAccessProtector.Protect(() =>
            {
                using var supplementalDatabase = SupplementalDatabaseStorageHelper.GetSupplementalDatabase(_project);
                var coll = supplementalDatabase.Database.GetCollection<TimePlanningReminderModel>("TimePlanningReminders");
                // An Id of zero or less is a new record, so no earlier due time is looked up and
                // no marks are reset.
                var byId = model.Id <= 0 ? null : coll.FindOne(i => i.Id == model.Id);
                // Compared before Upsert, because after it the stored due time equals the new one.
                resetNotifiedFlag = byId != null && byId.Due != model.Due;

                coll.Upsert(model);
            });

            // The notified marks live in the same database file: they are deleted once this store has closed it.
            if (resetNotifiedFlag)
            {
                // Only marks with ForeignType Reminder and this Id are removed, so WasNotified
                // returns false for this reminder afterwards.
                new TimePlanningUserNotifyController(_project.BaseFolderPath).DeleteForReminderByForeign(model.Id, General.TimePlanningGeneralItemType.Reminder);
            }

            return model;
        }
    }
}
