/*
 * Lets script code read settings, global attributes, image asset descriptions and converted
 * Markdown for one web project, each call forwarding to a settings object, attribute manager,
 * asset manager or Markdown converter. The type adds no state of its own, so members can be called
 * in any order.
 */
using System;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.Sys.Markdown;
using NorvoFen.RuntimeBase.Sys.Pathes;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Assets.Views;
using NorvoFen.RuntimeBusinessLogic.DataBinding.FeedModels;
using NorvoFen.RuntimeBusinessLogic.Rendering.Macros;
using NorvoFen.RuntimeBusinessLogic.Webbing.Outputs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Seo;
using NorvoFen.RuntimeBusinessLogic.Webbing.Tags;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    /// <summary>
    /// Exposes stuff to Javascript code that relates to a WebProject object.
    /// </summary>
    [ComVisible(true)]
    public class SimplifiedWebProjectScriptObject : WebProjectScriptObject
    {
        #region Constructor

        /// <summary>
        /// All arguments go straight to the base constructor, which holds the project and the
        /// managers used below.
        /// </summary>
        public SimplifiedWebProjectScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebProject associatedObject)
            : base(host, scriptContext, associatedObject)
        { }

        #endregion
        #region Properties

        public bool Rss
        {
            get
            {
                // Reflects whether RSS generation is turned on in the project settings.
                return Settings.IsRssGenerationEnabled;
            }
        }

        public bool ZpFooterLink 
        {
            // Read live from the associated project's general settings on every access.
            get { return AssociatedObject.SettingsGeneral.NorvoFenFooterLinkVisible; }
        }

        public string ZpFooterLinkHtml
        {
            get { return RenderAttributeMacros.GetNorvoFenFooterLink(); }
        }

        #endregion
        #region IsAttributeTrue

        public bool IsAttributeTrue(string name)
        {
            // The raw global attribute string is handed to ConvertHelper.ToBoolean, so what counts
            // as true follows that helper.
            string rawValue = AttributeManager.GetGlobalAttribute(name);
            return ConvertHelper.ToBoolean(rawValue); 
        }

        #endregion
        #region HasAttribute

        public bool HasAttribute(string name)
        {
            string rawValue = AttributeManager.GetGlobalAttribute(name);

            // Whitespace-only values count as absent, so "  " gives false here.
            bool result = !string.IsNullOrWhiteSpace(rawValue);
            return result;
        }

        #endregion
        #region IsAttributeEmpty

        public bool IsAttributeEmpty(string name)
        {
            // This is the exact inverse of HasAttribute, so a whitespace-only attribute counts as
            // empty.
            return (!HasAttribute(name));
        }

        #endregion
        #region GetImageDesc

        public string GetImageDesc(string imageAssetIDOrObjectID)
        {
            int id;
            // Integers are tried first, so "42" is looked up by asset ID and never reaches the
            // Guid test.
            if (int.TryParse(imageAssetIDOrObjectID, out id))
                return AssetManager.GetImageAssetDescriptionByID(id);

            Guid objectID;
            // A string that is neither an integer nor a Guid, such as "hero-img", is looked up by
            // object ID; a Guid string falls through to the unique-ID lookup.
            if (!Guid.TryParse(imageAssetIDOrObjectID, out objectID))
                return AssetManager.GetImageAssetDescriptionByObjectID(imageAssetIDOrObjectID);

            return AssetManager.GetImageAssetDescriptionByUniqueID(imageAssetIDOrObjectID);
        }

        #endregion
        #region TransformMarkdownToHtml

        public string TransformMarkdownToHtml(string markdown)
        {
            // Blank input returns an empty string without creating a converter.
            if (string.IsNullOrWhiteSpace(markdown))
                return string.Empty;

            var m = new Markdown();
            var html = m.Transform(markdown);

            return html;
        }

        #endregion
    }
}
