using System;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Layouts
{
    public class LayoutTests
    {
        /// <summary>
        /// The test project (its layout is Data/TestLayout), pointed at the layout's variant "01-Blue".
        /// </summary>
        internal static TestWebProject CreateProjectWithLayout()
        {
            var test = TestWebProject.Create();
            var project = test.Project;
            project.Context.SetLayoutAndVariantLocator(new DefaultLayoutAndVariantLocator(project));
            project.SettingsLayout.LayoutFolderName = "TestLayout";
            project.SettingsLayout.VariantFolderName = "01-Blue";
            project.SettingsLayout.Store();
            return test;
        }

        [Fact]
        public void LoadsTheProjectsLayoutAndItsVariants()
        {
            using (var test = CreateProjectWithLayout())
            {
                var project = test.Project;
                var layout = project.GetLayout();
                Assert.Equal(FolderScope.Project, layout.Scope);
                Assert.Equal(new Version(1, 0), layout.Configuration.Version);
                Assert.Equal(new[] { "mainColor", "darkColor", "gap" },
                    layout.Configuration.GetAllItems().Select(i => i.UniqueID).ToArray());

                var searchContext = project.Context.GetFolderScopeSearchContext(project);
                var variants = LayoutSelectionController.GetAllVariants(new FolderScopeSearchHelper(searchContext).GetFolders(FolderKind.Variants));
                Assert.Equal(new[] { "Blue", "Red" }, variants.Select(v => v.Name).ToArray());
                Assert.Equal("Blue", project.GetVariant().Name);
            }
        }

        [Fact]
        public void SwitchesTheVariant()
        {
            using (var test = CreateProjectWithLayout())
            {
                var project = test.Project;
                var red = LayoutSelectionController.GetAllVariants(new FolderScopeSearchHelper(project.Context.GetFolderScopeSearchContext(project))
                    .GetFolders(FolderKind.Variants)).Single(v => v.Name == "Red");

                project.SetVariant(red);
                project.SettingsLayout.Store();
                project.SettingsLayout.Load();

                var variant = project.GetVariant();
                Assert.Equal("02-Red", variant.BaseFolderPath.Name);
                Assert.Equal("#ff0000", variant.Values.Single(v => v.UniqueID == "mainColor").Value);
            }
        }
    }
}
