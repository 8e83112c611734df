/*
 * Exposes a web project to scripts through COM-visible members that read RSS and footer-link
 * settings, query global attributes, look up image descriptions and convert Markdown to HTML. Each
 * member reads settings or calls managers taken from the base class, which is built from the host,
 * script context and project.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class SimplifiedWebProjectScriptObject : WebProjectScriptObject
    {
        public SimplifiedWebProjectScriptObject(
            AppHost.IRuntimeBusinessLogicHost host,
            ScriptContext scriptContext,
            WebProject associatedObject)
            : base(host, scriptContext, associatedObject) { }

        public bool Rss
        {
            get { return Settings.IsRssGenerationEnabled; }
        }
        public bool ZpFooterLink
        {
            get
            {
                return AssociatedObject.SettingsGeneral.NorvoFenFooterLinkVisible;
            }
        }

        public string ZpFooterLinkHtml
        {
            get
            {
                return NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros.RenderAttributeMacros.GetNorvoFenFooterLink();
            }
        }

        public bool IsAttributeTrue(string name)
        {
            string value = AttributeManager.GetGlobalAttribute(name);
            return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(value);
        }


        public bool HasAttribute(string name)
        {
            string value = AttributeManager.GetGlobalAttribute(name);
            // Whitespace-only values count as absent, so an attribute set to "  " makes
            // HasAttribute false and IsAttributeEmpty true.
            return false == string.IsNullOrWhiteSpace(value);
        }

        public bool IsAttributeEmpty(string name)
        {
            return false == HasAttribute(name);
        }


        /// <summary>
        /// The argument's format picks the lookup: "42" parses as an integer and uses the numeric
        /// ID, a GUID-formatted string uses the unique ID, and anything else is treated as an
        /// object ID.
        /// </summary>
        public string GetImageDesc(string imageAssetIDOrObjectID)
        {
            int id;
            if (int.TryParse(imageAssetIDOrObjectID, out id))
            {
                return AssetManager.GetImageAssetDescriptionByID(id);
            }

            System.Guid guid;
            if (System.Guid.TryParse(imageAssetIDOrObjectID, out guid))
            {
                // The original string is passed, not the parsed GUID.
                return AssetManager.GetImageAssetDescriptionByUniqueID(imageAssetIDOrObjectID);
            }

            return AssetManager.GetImageAssetDescriptionByObjectID(imageAssetIDOrObjectID);
        }


        public string TransformMarkdownToHtml(string markdown)
        {
            // Null, empty or whitespace-only input returns an empty string without calling
            // Markdig.
            if (string.IsNullOrWhiteSpace(markdown))
            {
                return string.Empty;
            } // End if (string.IsNullOrWhiteSpace(markdown))

            string ret = Markdig.Markdown.ToHtml(markdown);

            return ret;
        } // End Function TransformMarkdownToHtml

    } // End Class

} // End Namespace
