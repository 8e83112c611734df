/*
 * Reads requirements.xml from the host's widgets folder into one capability per app element. Each
 * capability carries the app's type and name, a raw PHP minimum version, the required PHP
 * extensions and the folders that need PHP write permission. A missing file gives an empty array.
 * The XML resolver is cleared before loading, so external resources referenced by the document are
 * not resolved.
 */
using System;
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Php;
using ZetaLongPaths;
using System.Xml;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Apps
{
    public sealed class RequiredAppsController
    {
        private readonly IRuntimeBusinessLogicHost _host;

        public RequiredAppsController(IRuntimeBusinessLogicHost host)
        {
            _host = host;
        }

        public WebServerRequiredAppCapability[] GetRequiredApps()
        {
            var result = new List<WebServerRequiredAppCapability>();

            var filePath = ZlpPathHelper.Combine(_host.WidgetsFolder.FullName, "requirements.xml");
            if (ZlpIOHelper.FileExists(filePath))
            {
                var document = new XmlDocument { XmlResolver = null };
                document.Load(filePath);

                doGetRequiredApps(document, result);
            }

            return result.ToArray();
        }

        private static void doGetRequiredApps(XmlNode doc, ICollection<WebServerRequiredAppCapability> result)
        {
            // Only app elements directly under /requirements/apps are read, in document order.
            var appNodes = doc.SelectNodes("/requirements/apps/app");
            if (appNodes != null)
            {
                foreach (XmlNode appNode in appNodes)
                {
                    var app = doGetApp(appNode);
                    result.Add(app);
                }
            }
        }

        private static WebServerRequiredAppCapability doGetApp(XmlNode appNode) {
            var result = new WebServerRequiredAppCapability
                             {
                                 AppType = readAttribute(appNode, "type"),
                                 AppName = readAttribute(appNode, "name"),
                             };

            // Version and extensions come from the first php child only. An absent attribute
            // leaves its property at its default.
            var phpNode = appNode.SelectSingleNode("php");
            if (phpNode != null && phpNode.Attributes != null)
            {
                var minimumVersionRaw = phpNode.Attributes["minimumVersion"];
                if (minimumVersionRaw != null)
                {
                    result.PhpMinimumVersionRaw = minimumVersionRaw.InnerText;
                }
                var extensionsRaw = phpNode.Attributes["extensions"];
                if (extensionsRaw != null)
                {
                    // Example: "mysqli, gd;curl" becomes "mysqli", "gd", "curl". A doubled or
                    // trailing separator leaves an empty string in the array.
                    var filterParts = new List<string>(extensionsRaw.InnerText.Split(new Char[] {',', ';'}));
                    for (int i = 0; i < filterParts.Count; i ++)
                    {
                        filterParts[i] = filterParts[i].Trim();
                    }
                    result.PhpRequiredExtensions = filterParts.ToArray();
                }
            }

            // Unlike the version and extensions, this path matches writePermission elements under
            // every php child of the app, not just the first.
            var phpWritePermissionNodes = appNode.SelectNodes("php/writePermissions/writePermission");
            if (phpWritePermissionNodes != null)
            {
                var list = new List<WebServerPhpWritePermission>();
                foreach (XmlNode writePermissionNode in phpWritePermissionNodes)
                {
                    if (writePermissionNode != null && writePermissionNode.Attributes != null)
                    {
                        var folderPath = writePermissionNode.Attributes["folderPath"];
                        list.Add(new WebServerPhpWritePermission
                                     {
                                         Folder = folderPath.InnerText
                                     });
                    }
                }
                result.PhpWritePermissions = list.ToArray();
            }

            return result;
        }

        private static string readAttribute(XmlNode node, string name)
        {
            // A node that belongs to no document is rejected. A node without attributes, or
            // without the named attribute, yields null.
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }

            if (node.Attributes == null)
            {
                return null;
            }
            var temp = node.Attributes.GetNamedItem(name);
            if (temp != null)
            {
                return temp.Value;
            }
            return null;
        }
    }
}
