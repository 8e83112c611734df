using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General;
using NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.Reminders;
using NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.UserNotify;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.TimePlanning
{
    public class TimePlanningTests
    {
        [Fact]
        public void OverviewListsRemindersAndPagesWithValidity()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var page = project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().First();
            page.ActiveBegin = DateTime.Today.AddDays(-1);
            page.ActiveEnd = DateTime.Today.AddDays(7);
            page.Store(StoreInformation.All);

            var reminder = new TimePlanningReminderController(project).StoreReminder(
                new TimePlanningReminderModel { Title = "Renew the offer", Due = DateTime.Today.AddDays(3), CreatedAt = DateTime.Now });

            var items = TimePlanningOverviewController.GetAll(project);

            var reminderItem = Assert.Single(items, i => i.Type == TimePlanningGeneralItemType.Reminder);
            Assert.Equal(reminder.Id, reminderItem.ID);
            Assert.Equal("Renew the offer", reminderItem.Title);
            var pageItem = Assert.Single(items, i => i.Type == TimePlanningGeneralItemType.Page);
            Assert.Equal(page.ID, pageItem.ID);
            Assert.True(TimePlanningUserNotifyManager.IsDue(pageItem));
            Assert.False(TimePlanningUserNotifyManager.IsDue(reminderItem));
        }

        [Fact]
        public void MovingAReminderDueTimeForgetsThatItWasNotified()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var controller = new TimePlanningReminderController(project);
            var reminder = controller.StoreReminder(new TimePlanningReminderModel { Title = "Call", Due = DateTime.Today });
            var item = new TimePlanningGeneralItemModel { ID = reminder.Id, Type = TimePlanningGeneralItemType.Reminder };
            new TimePlanningUserNotifyController(project.BaseFolderPath).StoreNotified(new[]
            {
                new TimePlanningUserNotifiedModel { ForeignId = reminder.Id, ForeignType = TimePlanningGeneralItemType.Reminder, NotifiedAt = DateTime.Now }
            });
            var notifyManager = new TimePlanningUserNotifyManager(project.BaseFolderPath);
            Assert.True(notifyManager.WasNotified(item));

            // Stored again with the same due time, the mark stays; with a new due time, it goes.
            controller.StoreReminder(new TimePlanningReminderModel { Id = reminder.Id, Title = "Call back", Due = DateTime.Today });
            Assert.True(notifyManager.WasNotified(item));
            controller.StoreReminder(new TimePlanningReminderModel { Id = reminder.Id, Title = "Call back", Due = DateTime.Today.AddDays(1) });
            Assert.False(notifyManager.WasNotified(item));
        }
    }
}
