using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Create;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.RuntimeBusinessLogic.Rendering;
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

        /// <summary>
        /// The default layout is the first that the licence allows: on an unlicensed run a layout that asks for
        /// a higher licence level (Business) is passed over for a free one.
        /// </summary>
        [Fact]
        public void DefaultLayoutIsOneTheLicenceAllows()
        {
            using (var test = CreateProjectWithLayout())
            {
                var project = test.Project;
                var layoutsFolderPath = project.SettingsGeneral.LocalLayoutsFolder.FullName;
                var testLayoutFolderPath = Path.Combine(layoutsFolderPath, "TestLayout");
                foreach (var file in Directory.GetFiles(testLayoutFolderPath, "*", SearchOption.AllDirectories))
                {
                    var copy = Path.Combine(layoutsFolderPath, "FreeLayout") + file.Substring(testLayoutFolderPath.Length);
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                var layoutFilePath = Path.Combine(testLayoutFolderPath, "layout.json");
                File.WriteAllText(layoutFilePath, File.ReadAllText(layoutFilePath).Replace("\"minLic\": 0", "\"minLic\": 2"));

                Assert.Equal("FreeLayout", LayoutController.GetDefaultLayout(project).Name);
            }
        }

        /// <summary>
        /// Recording an automatic variant copies the current variant with its values changed in memory under a free
        /// name ("… Angepasst", then "… Angepasst 2"); on an unlicensed run it is not protected.
        /// </summary>
        [Fact]
        public void RecordsAnAutomaticVariantUnderAFreeName()
        {
            using (var test = CreateProjectWithLayout())
            {
                var project = test.Project;
                var layout = project.GetLayout();
                var blue = project.GetVariant();
                blue.Values.Single(v => v.UniqueID == "mainColor").Value = "#00ff00";

                var first = LayoutVariantController.RecordAutomaticVariant(layout, blue, project.SettingsGeneral.LocalLayoutsFolder);
                var second = LayoutVariantController.RecordAutomaticVariant(layout, blue, project.SettingsGeneral.LocalLayoutsFolder);

                Assert.Equal(new[] { "01-Blue Angepasst", "01-Blue Angepasst 2" }, new[] { first.Name, second.Name });
                var recorded = new LayoutVariant(first);
                Assert.True(recorded.IsAutomatic);
                Assert.False(recorded.IsProtected);
                Assert.Equal("#00ff00", recorded.Values.Single(v => v.UniqueID == "mainColor").Value);
            }
        }

        /// <summary>
        /// A new layout is the program's boilerplate copied into the project's layouts folder under the name asked for,
        /// which its layout.json then bears; the project switches to it and builds in full with it.
        /// </summary>
        [Fact]
        public void CreatesANewLayoutFromTheBoilerplateAndSwitchesTheProjectToIt()
        {
            using (var test = CreateProjectWithLayout())
            {
                var project = test.Project;
                var result = LayoutCreationController.CreateLayout(new LayoutCreationInformation
                    { Project = project, GlobalFolderEnvironment = test.Host, Scope = FolderScope.Project, LayoutName = "My Layout" });

                Assert.Equal(Path.Combine(project.SettingsGeneral.LocalLayoutsFolder.FullName, "My Layout"), result.LayoutFolderPath.FullName);
                Assert.Contains("\"My Layout\"", File.ReadAllText(Path.Combine(result.LayoutFolderPath.FullName, "layout.json")));
                Assert.True(File.Exists(Path.Combine(result.LayoutFolderPath.FullName, "templates", "pages", "default.html")));
                Assert.Equal("My Layout", project.GetLayout().Name);

                new FullRebuildAllController(RenderTestProject.ContextOf(project), OutputFlavor.Output).Run(RenderTestProject.GoOn());
                Assert.Contains("<h1>Team</h1>", File.ReadAllText(Path.Combine(RenderTestProject.OutputFolderPath(project), "team.html")));
            }
        }

        /// <summary>
        /// The colour scheme of a variant: the values of the items edited with the colour selection.
        /// </summary>
        [Fact]
        public void TheColourSchemeHoldsTheVariantsColourValues()
        {
            using (var test = CreateProjectWithLayout())
            {
                var project = test.Project;
                Assert.Contains(System.Drawing.ColorTranslator.FromHtml("#336699").ToArgb(),
                    project.GetLayout().GetColorSchemeOfAllUsedColors(project.GetVariant()).Select(c => c.ToArgb()));
            }
        }

        /// <summary>
        /// A thread asking a fresh variant for its assets while another thread is reading its values.json waits for
        /// that read, and does not take the still empty list. The file is a pipe, so the read lasts until it is written.
        /// </summary>
        [Fact]
        public void AssetsAskedDuringAnotherThreadsReadWaitForIt()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "variant-" + Guid.NewGuid().ToString("N")));
            try
            {
                Process.Start(new ProcessStartInfo("mkfifo", "values.json") { WorkingDirectory = folder.FullName, UseShellExecute = false }).WaitForExit();
                var variant = new LayoutVariant(folder);
                var values = Task.Run(() => variant.Values);
                // The shell's empty line comes once the first thread has opened the pipe for reading; what the shell
                // then reads goes into the pipe.
                var shell = Process.Start(new ProcessStartInfo("sh", "-c \"exec 3>values.json; echo; cat >&3\"")
                    { WorkingDirectory = folder.FullName, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
                shell.StandardOutput.ReadLine();
                var assets = Task.Run(() => variant.Assets.Count());
                assets.Wait(1000);
                shell.StandardInput.Write("{ \"values\": [ { \"uniqueID\": \"mainColor\", \"value\": \"#336699\" } ], " +
                    "\"assets\": [ { \"fileName\": \"css/style.css\", \"mode\": \"copy\" } ] }");
                shell.StandardInput.Close();
                shell.WaitForExit();

                Assert.Single(values.Result);
                Assert.Equal(1, assets.Result);
            }
            finally
            {
                folder.Delete(true);
            }
        }
    }
}
