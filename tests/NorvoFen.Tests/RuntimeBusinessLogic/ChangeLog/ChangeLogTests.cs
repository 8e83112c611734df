using System;
using System.Linq;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.ChangeLog;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.ChangeLog
{
    public class ChangeLogTests
    {
        /// <summary>The changed row as the editor hands it in (the entities of this generation don't name the interface).</summary>
        private sealed class ChangedRow : IWebChangeLogProvider
        {
            public int TableID { get; set; }
            public string TableName { get; set; }
        }

        [Fact]
        public void ChangesAreLoggedPerRowWhenTheProjectAsksForIt()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            project.SettingsGeneral.CurrentUserSamName = "anna";
            var page = new ChangedRow { TableID = 7, TableName = "Page" };

            // Off by default: nothing is written.
            new WebChangeLogManager(project).StoreChange(page, WebChangeLogOperationType.Modify, StoreInformation.All);
            Assert.True(ThreadPoolManager.Instance.WaitForIdle(TimeSpan.FromSeconds(20)));
            Assert.Empty(new WebChangeLogManager(project).GetItemsForProvider(null));

            project.SettingsDynamic["UseChangeLog"] = "true";
            var manager = new WebChangeLogManager(project);
            manager.StoreChange(page, WebChangeLogOperationType.Modify, StoreInformation.All);
            manager.StoreChange(new ChangedRow { TableID = 7, TableName = "Asset" }, WebChangeLogOperationType.Delete, StoreInformation.All);
            Assert.True(ThreadPoolManager.Instance.WaitForIdle(TimeSpan.FromSeconds(20)));

            var item = Assert.Single(manager.GetItemsForProvider(page));
            Assert.Equal(WebChangeLogOperationType.Modify, item.OperationType);
            Assert.Equal("anna", item.UserSamName);
            Assert.Equal(2, manager.GetItemsForProvider(null).Count);
        }
    }
}
