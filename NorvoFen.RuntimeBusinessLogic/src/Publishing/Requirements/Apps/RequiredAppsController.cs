/*
 * Reads which apps the publishing web server must support from requirements.xml in the host's
 * widgets folder. GetRequiredApps loads the file if it exists and hands it to doGetRequiredApps,
 * which builds one capability object per /requirements/apps/app element through doGetApp and
 * readAttribute. A missing file yields an empty array rather than an error.
 */
using System.Collections.Generic;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Apps
{
    /// <summary>
    /// Controls Apps that web pages may require on the publishing web server.
    /// </summary>
    public sealed class RequiredAppsController
    {
        private readonly IRuntimeBusinessLogicHost _host;

        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredAppsController"/> class.
        /// </summary>
        /// <param name="host">The <see cref="IRuntimeBusinessLogicHost"/>.</param>
        public RequiredAppsController(IRuntimeBusinessLogicHost host)
        {
            _host = host;
        }
        
        /// <summary>
        /// Gets an array of all <see cref="WebServerRequiredAppCapability"/> on the right widget folder.
        /// </summary>
        /// <returns>Array of <see cref="WebServerRequiredAppCapability"/>.</returns>
        public WebServerRequiredAppCapability[] GetRequiredApps()
        {
            List<WebServerRequiredAppCapability> resultList = new List<WebServerRequiredAppCapability>();

            string filePath = ZlpPathHelper.Combine(_host.WidgetsFolder.FullName, "requirements.xml");
            if (ZlpIOHelper.FileExists(filePath))
            {
                // A null XmlResolver stops the document from resolving external entities or DTDs
                // while loading.
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                doc.Load(filePath);
                doGetRequiredApps(doc, resultList);
            }

            return resultList.ToArray();
        }

        private static void doGetRequiredApps(XmlNode doc, ICollection<WebServerRequiredAppCapability> result)
        {
            // The path is absolute, so only app elements under a root named requirements are read.
            // Each one yields an entry even without a name attribute, in which case AppName is
            // null.
            XmlNodeList nodes = doc.SelectNodes("/requirements/apps/app");
            if (nodes != null)
            {
                foreach (XmlNode appNode in nodes)
                {
                    WebServerRequiredAppCapability app = doGetApp(appNode);
                    result.Add(app);
                }
            }
        }

        private static WebServerRequiredAppCapability doGetApp(XmlNode appNode)
        {
            WebServerRequiredAppCapability app = new WebServerRequiredAppCapability
                                                     {
                                                         AppName = readAttribute(appNode, "name")
                                                     };
            
            // Only the first php child supplies the minimum version and the extensions.
            XmlNode phpNode = appNode.SelectSingleNode("php");
            if (phpNode != null && phpNode.Attributes != null)
            {
                XmlAttribute phpMinVersion = phpNode.Attributes["minimumVersion"];
                if (phpMinVersion != null)
                {
                    app.PhpMinimumVersionRaw = phpMinVersion.InnerText;
                }
                XmlAttribute extList = phpNode.Attributes["extensions"];
                if (extList != null)
                {
                    // Splits on commas or semicolons and trims each piece, so "gd; curl,mbstring"
                    // becomes gd, curl and mbstring. Empty pieces, as in "gd,,", stay as empty
                    // strings.
                    List<string> extensions = new List<string>(extList.InnerText.Split(',', ';'));
                    for (int i = 0; i < extensions.Count; i++)
                    {
                        extensions[i] = extensions[i].Trim();
                    }
                    app.PhpRequiredExtensions = extensions.ToArray();
                }
            }

            // Write permissions are collected from every php child, not only the first; each
            // folderPath attribute becomes one permission.
            XmlNodeList writePermissions = appNode.SelectNodes("php/writePermissions/writePermission");
            if (writePermissions != null)
            {
                List<Php.WebServerPhpWritePermission> wps = new List<Php.WebServerPhpWritePermission>();
                foreach (XmlNode node in writePermissions)
                {
                    if (node != null && node.Attributes != null)
                    {
                        XmlAttribute attrwp = node.Attributes["folderPath"];
                        wps.Add(new Php.WebServerPhpWritePermission { Folder = attrwp.InnerText });
                    }
                }
                app.PhpWritePermissions = wps.ToArray();
            }
            
            return app;
        }
        
        private static string readAttribute(XmlNode node, string name)
        {
            // Only an XmlDocument itself has no owner document, so passing a whole document here
            // is rejected.
            if (node.OwnerDocument == null)
            {
                throw new System.ArgumentOutOfRangeException("node");
            }

            if (node.Attributes == null)
            {
                // A node without attributes is treated like a missing attribute and yields null.
                return null;
            }

            XmlNode item = node.Attributes.GetNamedItem(name);
            if (item != null)
            {
                return item.Value;
            }
            return null;
        }
    }
}
