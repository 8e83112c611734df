/*
 * Builds the HTML for a form asset from three text templates: a validation block with one entry
 * per required element, then the form body. The form body's placeholders receive the form ID,
 * action URL, e-mail address, subject, success and error URLs and a rendered grid of the form's
 * elements. The environment supplies the web project's page manager and settings, which turn page
 * references into published URLs. The dispatcher and context are passed on to template resolution
 * and to the grid renderer. Two static helpers convert between semicolon-separated text and lists
 * of values.
 */
using System;
using System.Collections.Generic;
using Zeta.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core {
    public class FormAssetRenderer {
        private IRenderEnvironment _environment;
        private RenderDispatcher _dispatcher;
        private RenderingContext _context;

        public FormAssetRenderer(IRenderEnvironment environment, RenderDispatcher dispatcher, RenderingContext context) {
            this._environment = environment;
            this._dispatcher = dispatcher;
            this._context = context;
        }

        /// <summary>
        /// Returns an empty string for a null or empty asset; otherwise returns the validation
        /// text, a newline, then the filled form body.
        /// </summary>
        public string RenderFormAsset(Webbing.Assets.WebFormAsset formAsset) {
            if (DBObjectBase.IsNullOrEmpty(formAsset)) {
                return String.Empty;
            }

            // Umwandeln der Baustein-Referenzen
            String sResultTemplate = @"#text(Form_Body)";
            String sResultTemplateCheck = @"#text(Form_Validate_Body)";
            String sResultTemplateField = @"#text(Form_Validate_Items)";

            // Each template string is passed by ref so the dispatcher constructor can replace the
            // reference text with the template content that the placeholder replacements below
            // work on.
            RenderDispatcher sResultTemplateDispatcher = new RenderDispatcher(this._dispatcher, this._context, ref sResultTemplate);
            RenderDispatcher sResultTemplateCheckDispatcher = new RenderDispatcher(this._dispatcher, this._context, ref sResultTemplateCheck);
            RenderDispatcher sResultTemplateFieldDispatcher = new RenderDispatcher(this._dispatcher, this._context, ref sResultTemplateField);

            // Deklarationen
            String objectID = Convert.ToString(formAsset.ID);

            String fields = String.Empty;

            // Replace runs over the whole accumulated text, but earlier entries no longer contain
            // %ID or %FIELD, so only the newly appended copy changes. Example: required elements
            // at OrderPosition 0 and 2 give entries numbered 1 and 3. With no required elements
            // the list stays empty.
            foreach (WebFormAssetElement element in formAsset.Elements) {
                if (element.IsRequired) {
                    fields += sResultTemplateField;
                    fields = fields.Replace("%ID", objectID);
                    fields = fields.Replace("%FIELD", Convert.ToString(element.OrderPosition + 1));
                    
                    fields += Environment.NewLine;
                }
            }
            sResultTemplateCheck = sResultTemplateCheck.Replace("%ID", objectID);
            sResultTemplateCheck = sResultTemplateCheck.Replace("%s", fields);

            // Umwandeln der Platzhalter
            String sResultHtml = sResultTemplateCheck;
            sResultTemplate = sResultTemplate.Replace("%ID", objectID);
            sResultTemplate = sResultTemplate.Replace("%ACTION", formAsset.ActionUrl);
            sResultTemplate = sResultTemplate.Replace("%EMAIL", formAsset.EMailAddress);
            sResultTemplate = sResultTemplate.Replace("%TITLE", formAsset.EMailSubject);
            // A success or error URL may point to a page object. If no page is found, the stored
            // URL is used unchanged; otherwise it becomes the site address combined with the
            // page's output path for the current template project and versioning version.
            String sSuccessPageID = WebHelper.ExtractObjectIDString(formAsset.SuccessPageUrl, ObjectType.Page);
            String sErrorPageID = WebHelper.ExtractObjectIDString(formAsset.ErrorPageUrl, ObjectType.Page);
            WebPage sSuccessPageObject = this._environment.WebProject.PageManager.GetPageByObjectID(sSuccessPageID);
            WebPage sErrorPageObject = this._environment.WebProject.PageManager.GetPageByObjectID(sErrorPageID);

            String sSuccess = (DBObjectBase.IsNullOrEmpty(sSuccessPageObject) == true) ? formAsset.SuccessPageUrl : PathHelper.CombineVirtual(this._environment.WebProject.Settings.WwwAddressWithProtocol, this._environment.WebProject.PageManager.GetVirtualRelativePageOutputFilePath(sSuccessPageObject, this._environment.TemplateProject, this._environment.Engine.VersioningVersion));
            String sError = (DBObjectBase.IsNullOrEmpty(sErrorPageObject) == true) ? formAsset.ErrorPageUrl : PathHelper.CombineVirtual(this._environment.WebProject.Settings.WwwAddressWithProtocol, this._environment.WebProject.PageManager.GetVirtualRelativePageOutputFilePath(sErrorPageObject, this._environment.TemplateProject, this._environment.Engine.VersioningVersion));
            
            sResultTemplate = sResultTemplate.Replace("%SUCCESS", sSuccess);
            sResultTemplate = sResultTemplate.Replace("%ERROR", sError);

            // Print
            StringStringDictionary gridProperties = new StringStringDictionary();
            // The grid is rendered with a single column over the form's elements, and its output
            // fills the %s slot of the form body.
            gridProperties["grid-template"] = formAsset.GridTemplateName;
            gridProperties["cols"] = "1";            
            gridProperties["rows"] = "0";
            RenderGrid sGridControl = new RenderFormGrid(this._dispatcher, this._context, formAsset);
            sGridControl.FillFromParameters(gridProperties);

            String sGrid = sGridControl.Render();
            sResultTemplate = sResultTemplate.Replace("%s", sGrid);
            sResultHtml = sResultHtml + Environment.NewLine + sResultTemplate;
            return sResultHtml;
        }

        /// <summary>
        /// Trims the input, splits it on semicolons and line breaks, trims each piece and drops
        /// empty ones; null or whitespace-only input gives an empty list. Example: " a; b;;"
        /// followed by a line break and "c" yields a, b, c.
        /// </summary>
        public static List<String> SplitListValues(String text) {
            List<String> sResultList = new List<string>();

            if (!String.IsNullOrEmpty(text) && (text.Trim().Length > 0)) {
                String[] sSources = text.Trim().Split(new char[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String sSource in sSources) {
                    String sValue = sSource.Trim();
                    if (!String.IsNullOrEmpty(sValue)) {
                        sResultList.Add(sValue);
                    }
                }
            }

            return sResultList;
        }

        /// <summary>
        /// Null stays null and an empty list gives an empty string; any other list becomes
        /// semicolon-joined text that SplitListValues reads back, so a and b give "a;b".
        /// </summary>
        public static String JoinListValues(List<String> values) {
            if (values == null) {
                return null;
            }

            if (values.Count <= 0) {
                return String.Empty;
            }

            return String.Join(";", values.ToArray());
        }
    }
}
