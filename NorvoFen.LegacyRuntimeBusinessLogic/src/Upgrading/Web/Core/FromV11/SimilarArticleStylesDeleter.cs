/*
 * Deletes those article styles of a non-widget project that have an equivalent style of the same
 * name in the widgets project, and returns how many were deleted. Two styles are equivalent when
 * they have the same number of non-ignored fields and every non-ignored field of the project style
 * finds a widget field of a compatible type that matches it by name, display name or
 * NameIntelligent, with that widget field not ignored itself. Style groups, lines, item template
 * selects and fields flagged IgnoreForSimilarComparison are ignored. Item templates named after
 * each deleted style can also be removed from non-layout templates.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV11
{
    using System;
    using System.Linq;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;

    internal sealed class SimilarArticleStylesDeleter
    {
        /// <summary>
        /// The host is used only to build the item template deleter.
        /// </summary>
        private readonly AppHost.IRuntimeBusinessLogicHost _host;
        private readonly Webbing.Projects.WebProject _project;
        private readonly Webbing.Projects.WebProject _widgetsProject;

        public SimilarArticleStylesDeleter(
                AppHost.IRuntimeBusinessLogicHost host,
                Webbing.Projects.WebProject project,
                Webbing.Projects.WebProject widgetsProject)
        {
            this._host = host;
            this._project = project;
            this._widgetsProject = widgetsProject;
        }

        public int DeleteSimilarStyles(bool alsoDeleteItemTemplates)
        {
            var result = 0;
            // A widget project returns 0 without deleting anything.
            if (!this._project.IsWidgetWebProject)
            {
                var articleStyles = this._project.StyleManager.GetAllArticleStyles(
                    Webbing.Styles.WebStyleVisibilityKind.All,
                    Webbing.Styles.WebStyleLookupKind.DirectOnly);
                // Where is evaluated lazily, so each style is checked for similarity just before
                // it is deleted, one style at a time.
                foreach (
                    var style in
                        articleStyles.Where(this.isSimilar))
                {
                    style.Delete();
                    result++;
                    if (alsoDeleteItemTemplates)
                    {
                        // Templates are looked up by the deleted style's name, which is read after
                        // Delete has been called.
                        this.deleteNonLayoutArticleItemTemplates(style.Name);
                    }
                }
            }
            return result;
        }

        private void deleteNonLayoutArticleItemTemplates(string articleStyleName)
        {
            new Upgrading.Template.Core.FromV12.ArticleItemTemplateDeleter(
                    this._host, this._project)
                .DeleteItemTemplateFromNonLayoutTemplates(articleStyleName);
        }

        private bool isSimilar(WebStyleBase style)
        {
            // Only a style with the exact same name, found directly in the widgets project, is
            // compared; if there is none, the style is not similar and is kept.
            var widgetStyle = this._widgetsProject.StyleManager.GetArticleStyleByName(
                    style.Name,
                    WebStyleLookupKind.DirectOnly);
            return widgetStyle != null && areStylesSimilar(style, widgetStyle);
        }

        private static bool areStylesSimilar(WebStyleBase style, WebStyleBase widgetStyle)
        {
            var fieldDefinitions = style.GetFieldDefinitionsAllFlat();
            var widgetFieldDefinitions = widgetStyle.GetFieldDefinitionsAllFlat();
            // Example: a project style with Title, Body and a Line counts 2, while a widget style
            // with Title, Body and Image counts 3, so the check fails before any fields are
            // matched. Matching runs only from project fields to widget fields, so one widget
            // field can satisfy several project fields.
            return
                getLengthIgnoringCertainFields(fieldDefinitions)
                == getLengthIgnoringCertainFields(widgetFieldDefinitions)
                && fieldDefinitions.All(
                    fieldDefinition => wantIgnoreField(fieldDefinition)
                                       || hasSimilarWidgetFieldDefinition(fieldDefinition, widgetStyle));
        }

        private static bool wantIgnoreField(Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase field)
        {
            // A null field is not treated as ignored.
            return field != null
                   && (field.FieldType
                       == Webbing.Styles.FieldDefinitions.StyleFieldType.StyleGroup
                       || field.FieldType == Webbing.Styles.FieldDefinitions.StyleFieldType.Line
                       || field.FieldType
                           == Webbing.Styles.FieldDefinitions.StyleFieldType.ItemTemplateSelect
                           || field.IgnoreForSimilarComparison);
        }

        private static int getLengthIgnoringCertainFields(System.Collections.Generic.IEnumerable<Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase> defs)
        {
            return
                defs.Count(
                        def => !wantIgnoreField(def));
        }

        private static bool hasSimilarWidgetFieldDefinition(
                Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase fieldDefinition,
                WebStyleBase widgetStyle)
        {
            var widgetFieldDefinition = findSimilarWidgetFieldDefinition(
                fieldDefinition,
                widgetStyle);
            // Only the first similar widget field is used, so if that field is ignored, the
            // project field counts as unmatched even when a later widget field would match.
            return widgetFieldDefinition != null && !wantIgnoreField(widgetFieldDefinition);
        }

        private static Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase findSimilarWidgetFieldDefinition(
            Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase fieldDefinition,
            WebStyleBase widgetStyle)
        {
            return
                widgetStyle.GetFieldDefinitionsAllFlat()
                    .FirstOrDefault(
                        widgetFieldDefinition => isDefinitionSimilar(
                            fieldDefinition,
                            widgetFieldDefinition));
        }

        private static bool isDefinitionSimilar(
            Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase def,
            Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase widgetDef)
        {
            // A type mismatch rules the pair out before any names are compared.
            if (!isSimilarType(def.FieldType, widgetDef.FieldType))
            {
                return false;
            }
            // One equal value among the three is enough. Example: names "Text" and "Body" differ,
            // but display names "Content" and "content" are equal under invariant ignore-case, so
            // the pair is similar.
            if (string.Compare(def.Name, widgetDef.Name, StringComparison.InvariantCultureIgnoreCase) != 0
                && string.Compare(def.DisplayName, widgetDef.DisplayName, StringComparison.InvariantCultureIgnoreCase) != 0
                    && string.Compare(
                        def.NameIntelligent,
                        widgetDef.NameIntelligent,
                        StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return false;
            }
            return true;
        }

        private static bool isSimilarType(
            Webbing.Styles.FieldDefinitions.StyleFieldType type1,
            Webbing.Styles.FieldDefinitions.StyleFieldType type2)
        {
            if (type1 == type2)
            {
                return true;
            }
            // ImageSelect and ImageSelectExtended are interchangeable in both directions, and so
            // are the two WYSIWYG editors below.
            if (type1 == Webbing.Styles.FieldDefinitions.StyleFieldType.ImageSelect
                || type1 == Webbing.Styles.FieldDefinitions.StyleFieldType.ImageSelectExtended)
            {
                if (type2 == Webbing.Styles.FieldDefinitions.StyleFieldType.ImageSelect
                    || type2 == Webbing.Styles.FieldDefinitions.StyleFieldType.ImageSelectExtended)
                {
                    return true;
                }
            }
            if (type1 == Webbing.Styles.FieldDefinitions.StyleFieldType.SimpleHtmlWysiwygEditor
                || type1 == Webbing.Styles.FieldDefinitions.StyleFieldType.AdvancedHtmlWysiwygEditor)
            {
                if (type2 == Webbing.Styles.FieldDefinitions.StyleFieldType.SimpleHtmlWysiwygEditor
                    || type2
                    == Webbing.Styles.FieldDefinitions.StyleFieldType.AdvancedHtmlWysiwygEditor)
                {
                    return true;
                }
            }
            // This mapping works in one direction only: a project TextBoxMultiLine or
            // TextBoxMultiLineBR field matches a widget HtmlSourceCodeEditor, but a project
            // HtmlSourceCodeEditor does not match a widget multi-line text box.
            if (type1 == Webbing.Styles.FieldDefinitions.StyleFieldType.TextBoxMultiLine
                || type1
                == Webbing.Styles.FieldDefinitions.StyleFieldType.TextBoxMultiLineBR)
            {
                if (type2
                    == Webbing.Styles.FieldDefinitions.StyleFieldType.HtmlSourceCodeEditor)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
