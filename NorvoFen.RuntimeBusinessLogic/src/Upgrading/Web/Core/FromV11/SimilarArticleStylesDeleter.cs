/*
 * In a project that is not a widgets project, this deletes each article style defined directly in
 * that project when the widgets project directly holds a style of the same name with matching
 * fields, and it returns how many styles were deleted. On request, it also deletes the item
 * templates named after each deleted style from the non-layout templates. Two styles match when
 * they have the same number of non-ignored fields and every non-ignored field of the project style
 * finds a compatible, non-ignored widget field. Group, line and item-template-select fields, and
 * any field flagged IgnoreForSimilarComparison, are ignored. A field matches when its type is
 * compatible and at least one of its name, display name or NameIntelligent is equal, compared
 * case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV12;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV11
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    sealed class SimilarArticleStylesDeleter
    {
        readonly IRuntimeBusinessLogicHost _host;
        readonly WebProject _project;
        readonly WebProject _widgetsProject;

        public SimilarArticleStylesDeleter(IRuntimeBusinessLogicHost host,
                                        WebProject project, WebProject widgetsProject)
        {
            _host = host;
            _project = project;
            _widgetsProject = widgetsProject;
        }

        public int DeleteSimilarStyles(bool alsoDeleteItemTemplates)
        {
            int numDeletedStyles = 0;

            // A widgets project deletes nothing and returns 0.
            if (!_project.IsWidgetWebProject) {
                var articleStyles = _project.StyleManager.GetAllArticleStyles(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
                // The filter is lazy, so each style's similarity is evaluated just before it is
                // deleted, one style at a time.
                foreach (var articleStyle in articleStyles.Where(isSimilar)) {
                    articleStyle.Delete();
                    ++numDeletedStyles;

                    if (alsoDeleteItemTemplates) {
                        // The style's name is read after Delete and used to locate the item
                        // templates to remove.
                        deleteNonLayoutArticleItemTemplates(articleStyle.Name);
                    }
                }
            }

            return numDeletedStyles;
        }

        private void deleteNonLayoutArticleItemTemplates(string articleStyleName)
        {
            // A new deleter is created for each deleted style name.
            ArticleItemTemplateDeleter itemTemplateDeleter = new ArticleItemTemplateDeleter(_host, _project);
            itemTemplateDeleter.DeleteItemTemplateFromNonLayoutTemplates(articleStyleName);
        }

        private bool isSimilar(WebStyleBase style)
        {
            // First, search for the corresponding article style in the widgets project
            var widgetStyle = _widgetsProject.StyleManager.GetArticleStyleByName(style.Name, WebStyleLookupKind.DirectOnly);
            // A style with no same-named counterpart directly in the widgets project is kept.
            if (widgetStyle == null)
                return false;

            return areStylesSimilar(style, widgetStyle);
        }

        private static bool areStylesSimilar(WebStyleBase style, WebStyleBase widgetStyle)
        {
            // Second, get field definitions of both styles,
            // compare their lengths minus the number of group fields minus
            // the number of item template fields,
            // because the supposed cause for equality is that this style has untouched
            // overrides from its widget style.
            var fieldDefinitions = style.GetFieldDefinitionsAllFlat();
            var widgetFieldDefinitions = widgetStyle.GetFieldDefinitionsAllFlat();

            // Example: a style with 5 fields, one StyleGroup and one Line among them, counts 3; a
            // widget style with 4 fields including one ItemTemplateSelect also counts 3, so the
            // field-by-field check follows.
            if (getLengthIgnoringCertainFields(fieldDefinitions) != getLengthIgnoringCertainFields(widgetFieldDefinitions))
                return false;

            // Third, validate that all the other not ignored fields are identical in name and type
            return fieldDefinitions.All(fieldDefinition => wantIgnoreField(fieldDefinition) || hasSimilarWidgetFieldDefinition(fieldDefinition, widgetStyle));
        }

        private static bool wantIgnoreField(WebStyleFieldDefinitionBase field)
        {
            // A null definition is not treated as ignored, so it still counts toward the length.
            return field != null &&
                   (field.FieldType == StyleFieldType.StyleGroup ||
                    field.FieldType == StyleFieldType.Line ||
                    field.FieldType == StyleFieldType.ItemTemplateSelect ||
                    field.IgnoreForSimilarComparison
                   );
        }

        private static int getLengthIgnoringCertainFields(IEnumerable<WebStyleFieldDefinitionBase> defs)
        {
            return defs.Count(def => !wantIgnoreField(def));
        }

        private static bool hasSimilarWidgetFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition,
                                                         WebStyleBase widgetStyle)
        {
            var widgetFieldDefinition = findSimilarWidgetFieldDefinition(fieldDefinition, widgetStyle);
            // A match is rejected when the widget field is itself ignored, for example one flagged
            // IgnoreForSimilarComparison on the widget side.
            return widgetFieldDefinition != null && !wantIgnoreField(widgetFieldDefinition);
        }

        private static WebStyleFieldDefinitionBase findSimilarWidgetFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition, WebStyleBase widgetStyle)
        {
            // The first matching widget field wins, and the check is not one-to-one: two project
            // fields may both match the same widget field.
            return widgetStyle.GetFieldDefinitionsAllFlat()
                .FirstOrDefault(widgetFieldDefinition => isDefinitionSimilar(fieldDefinition, widgetFieldDefinition));
        }

        private static bool isDefinitionSimilar(WebStyleFieldDefinitionBase def, WebStyleFieldDefinitionBase widgetDef)
        {
            if (!isSimilarType(def.FieldType, widgetDef.FieldType))
                return false;

            // Any single equal pair is enough; e.g. names "Headline" and "Title" differ, but
            // display names "Title" and "TITLE" make the fields similar.
            if (string.Compare(def.Name, widgetDef.Name, StringComparison.InvariantCultureIgnoreCase) != 0
                && string.Compare(def.DisplayName, widgetDef.DisplayName, StringComparison.InvariantCultureIgnoreCase) != 0
                && string.Compare(def.NameIntelligent, widgetDef.NameIntelligent, StringComparison.InvariantCultureIgnoreCase) != 0)
                return false;

            return true;
        }

        private static bool isSimilarType(StyleFieldType type1, StyleFieldType type2)
        {
            if (type1 == type2)
                return true;

            // ImageSelect and ImageSelectExtended are accepted for each other in either order.
            if (type1 == StyleFieldType.ImageSelect || type1 == StyleFieldType.ImageSelectExtended)
            {
                if (type2 == StyleFieldType.ImageSelect || type2 == StyleFieldType.ImageSelectExtended)
                {
                    return true;
                }
            }

            // Simple and advanced WYSIWYG editors are likewise interchangeable in either order.
            if (type1 == StyleFieldType.SimpleHtmlWysiwygEditor || type1 == StyleFieldType.AdvancedHtmlWysiwygEditor)
            {
                if (type2 == StyleFieldType.SimpleHtmlWysiwygEditor || type2 == StyleFieldType.AdvancedHtmlWysiwygEditor)
                {
                    return true;
                }
            }

            // This rule works in one direction only: a multi-line text box in the project style
            // matches an HtmlSourceCodeEditor in the widget style, but the reverse pairing returns
            // false.
            if (type1 == StyleFieldType.TextBoxMultiLine || type1 == StyleFieldType.TextBoxMultiLineBR)
            {
                if (type2 == StyleFieldType.HtmlSourceCodeEditor)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
