using System.ComponentModel;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Layouts
{
    public class WidgetStyleTests
    {
        /// <summary>
        /// The layout's widget is found by the project's style manager; its colour field is read and changed
        /// through the field's property grid provider (as the style editor's grid does) and stored.
        /// </summary>
        [Fact]
        public void ReadsAndChangesAWidgetStylesField()
        {
            using (var test = LayoutTests.CreateProjectWithLayout())
            {
                var style = test.Project.StyleManager.GetArticleStyleByName("TestBox");
                Assert.Equal("Test box", style.UINameIntelligent);
                var field = style.GetFieldDefinitionsAllFlat().Single(f => f.Name == "boxColor");
                var provider = field.PropertyGridProvider;
                var property = TypeDescriptor.GetProperties(provider)["ShowAutomaticButton"];
                Assert.Equal(false, property.GetValue(provider));

                property.SetValue(provider, true);
                style.StoreToJsonFile();

                var reloaded = new WebArticleStyle();
                reloaded.LoadFromJsonFile(style.LoadedFromJsonFilePath, style.LoadedFromScope, LegacyInMemoryAdapterBehavior.Run);
                var reloadedProvider = reloaded.GetFieldDefinitionsAllFlat().Single(f => f.Name == "boxColor").PropertyGridProvider;
                Assert.Equal(true, TypeDescriptor.GetProperties(reloadedProvider)["ShowAutomaticButton"].GetValue(reloadedProvider));
            }
        }
    }
}
