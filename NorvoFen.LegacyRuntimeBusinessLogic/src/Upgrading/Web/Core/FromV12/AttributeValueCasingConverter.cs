using System.Data;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    /// <summary>
    /// Lowercases the values of two placement attributes, for example "Top_Left" becomes
    /// "top_left", because later comparisons of these values are case sensitive.
    /// </summary>
    internal sealed class AttributeValueCasingConverter
    {
        #region methods

        public void Convert()
        {
            // NOTE: we need to convert the attribute values of the attributes
            //   show_web_name = top_left (etc) to lowercase
            //   show_web_name_slogan = top_left (etc) to lowercase
            // because VoyagerLib2 is (finally) case sensitive on attributes comparisons!

            // only web projects
            if (this._project.IsWidgetWebProject) return;

            // Reads every attribute row and filters the names in memory, ignoring their case.
            DataTable attributeTable = this._project.DataQuerier.ExecuteTable(@"SELECT * FROM [Attribute]", new DataCacheInformation("Attribute"));
            if (attributeTable!=null)
            {
                foreach (DataRow row in attributeTable.Rows)
                {
                    var webAttribute = new WebAttribute(this._project);
                    webAttribute.Load(row);

                    if (!string.IsNullOrEmpty(webAttribute.Value) && AttributeNames.Any(an => string.Equals(webAttribute.Name, an, System.StringComparison.InvariantCultureIgnoreCase)))
                    {
                        string lowerCase = webAttribute.Value.ToLowerInvariant();
                        // Stores a row only when lowercasing changed its value, so running this
                        // again writes nothing.
                        if (lowerCase != webAttribute.Value)
                        {
                            webAttribute.Value = lowerCase;
                            webAttribute.Store();
                        }
                    }
                }
            }
        }

        private static readonly string[] AttributeNames = {"show_web_name", "show_web_name_slogan"}; 

        #endregion

        #region constructor

        public AttributeValueCasingConverter(IRuntimeBusinessLogicHost host, WebProject project)
        {
            this._host = host;
            this._project = project;
        }

        #endregion

        #region fields & consts

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;

        #endregion
    }
}
