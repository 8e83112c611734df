/*
 * Records what a PHP server test found: whether the test ran, the raw version text, the extension
 * names and one can-write flag. It also exposes a per-app view for each app in the requirements it
 * was built from. Those views hold a back reference and read these properties live, so loading,
 * copying or setting data here changes every app's verdict. The findings round-trip through XML as
 * a root element with hasTestedPhpServer, canWrite and phpServerVersion attributes plus an exts
 * element of named ext children. Clone and CopyFrom duplicate the findings while giving the copy
 * views of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Apps;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Php;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing
{
    public sealed class WebServerAvailableCapabilities
    {
        private readonly WebServerRequiredCapabilities _reqs;

        public WebServerAvailableCapabilities(WebServerRequiredCapabilities reqs)
        {
            _reqs = reqs;

            // One view per required app, in collection order; apps added to the requirements after
            // construction get no view here.
            var list = new List<WebServerAvailableAppCapability>();
            foreach (var req in reqs.AppCapabilities)
            {
                list.Add(new WebServerAvailableAppCapability(req.AppType, req.AppName, this, req));
            }

            AvailableAppCapabilities = list.ToArray();
        }


        public WebServerAvailableAppCapability[] AvailableAppCapabilities { get; private set; }
        public bool HasTestedPhpServer { get; internal set; }


        public bool HasPhpInstalled {
            // Any non-empty version text counts as installed, even if it later parses to 0.0.
            get{ return !string.IsNullOrEmpty(PhpServerVersionRaw);}
        }
        
        public Version PhpServerVersion
        {
            get
            {
                if (string.IsNullOrEmpty(PhpServerVersionRaw)) return new Version();
                // A single part such as 5 is not accepted and gives 0.0.
                if (PhpServerVersionRaw.Split(new[] {'.'}).Length < 2) return new Version();

                // filter for not parsable parts:
                var list = new List<string>();
                var items = PhpServerVersionRaw.Split(new[] { '.' });
                foreach (var item in items)
                {
                    var num = 0;
                    // Each part keeps its leading digits, e.g. "5.4.16-ubuntu" becomes "5.4.16".
                    if (int.TryParse(new string(item.TakeWhile(char.IsDigit).ToArray()), out num))
                    {
                        // Parts with no leading digit, or too large for an int, are dropped, which
                        // shifts later parts: 5.x.3 becomes 5.3. Reformatting also strips leading
                        // zeros, so 05 becomes 5.
                        list.Add(num.ToString());
                    }
                }
                // Fewer than two usable parts, e.g. from abc.def, also gives 0.0.
                if (list.Count < 2) return new Version();

                try
                {
                    var s = string.Join(".", list.ToArray());
                    return new Version(s);
                }
                catch (FormatException)
                {
                    return new Version();
                }
            }
        }

        public string PhpServerVersionRaw { get; internal set; }
        public string[] PhpExtensions { get; internal set; }
        public bool HasFileSystemWritePermissionsFromWithinPhp { get; internal set; }

        public WebServerRequiredCapabilities Reqs
        {
            get { return this._reqs; }
        }

        public void LoadFromXml(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                var x = new XmlDocument();
                // With no resolver, the parser fetches no external DTDs or entities referenced by
                // the text.
                x.XmlResolver = null;
                x.LoadXml(xml);

                // Empty text, or a document whose top element isn't root, leaves all findings
                // unchanged.
                var n = x.SelectSingleNode("root");
                if (n != null)
                {
                    HasTestedPhpServer = ConvertHelper.ToBoolean(readAttribute(n, "hasTestedPhpServer"));
                    HasFileSystemWritePermissionsFromWithinPhp = ConvertHelper.ToBoolean(readAttribute(n, "canWrite"));
                    // A missing attribute stores null here, which HasPhpInstalled reads as not
                    // installed.
                    PhpServerVersionRaw = readAttribute(n, "phpServerVersion");

                    var list = new List<string>();
                    var exts = n.SelectNodes("exts/ext");
                    if (exts != null)
                        foreach (XmlNode xmlNode in exts)
                        {
                            // An ext element without a name attribute adds a null entry.
                            list.Add(readAttribute(xmlNode, "name"));
                        }

                    // The list is replaced, not merged, and is empty rather than null when no ext
                    // elements exist.
                    PhpExtensions = list.ToArray();
                }
            }
        }

        public string SaveToXml()
        {
            var x = new XmlDocument();
            var root = x.CreateElement("root");
            x.AppendChild(root);

            addAttribute(root, "hasTestedPhpServer", HasTestedPhpServer.ToString());
            addAttribute(root, "canWrite", (this.HasFileSystemWritePermissionsFromWithinPhp.ToString()));
            // A null version is saved as an empty attribute, which loads back as empty text and
            // still reads as not installed.
            addAttribute(root, "phpServerVersion", (this.PhpServerVersionRaw ?? string.Empty));

            // No exts element is written for an empty or null list, so loading the result gives an
            // empty array.
            if (PhpExtensions != null && this.PhpExtensions.Length > 0)
            {
                var exts = x.CreateElement("exts");
                root.AppendChild(exts);
                foreach (var s in PhpExtensions)
                {
                    var ext = x.CreateElement("ext");
                    exts.AppendChild(ext);
                    addAttribute(ext, "name", s);
                }
            }

            return x.OuterXml;
        }

        /// <summary>
        /// CopyFrom builds fresh per-app views, so the copy's views read from the copy as their
        /// owner.
        /// </summary>
        public WebServerAvailableCapabilities Clone()
        {
            var availCaps = new WebServerAvailableCapabilities(Reqs);
            availCaps.CopyFrom(this);
            return availCaps;
        }

        internal bool HasExtension(string extension)
        {
            if (PhpExtensions == null) return false;
            if (PhpExtensions.Length == 0) return false;

            foreach (string s in PhpExtensions)
            {
                if (string.Compare(s, extension, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }


        private static void addAttribute(XmlNode node, string name, string value)
        {
            // An XmlDocument itself has no owner document, so only nodes inside a document are
            // accepted here.
            if (node.OwnerDocument == null)
                throw new ArgumentOutOfRangeException("node");

            var att = node.OwnerDocument.CreateAttribute(name);
            att.Value = value;
            if (node.Attributes != null)
                node.Attributes.Append(att);
        }


        private static string readAttribute(XmlNode node, string name)
        {
            if (node.OwnerDocument == null)
                throw new ArgumentOutOfRangeException("node");

            // Returns null both when the node has no attribute collection and when the named
            // attribute is absent.
            if (node.Attributes == null) return null;

            var xmlNode = node.Attributes.GetNamedItem(name);
            if (xmlNode != null)
                return xmlNode.Value;

            return null;
        }


        public static WebServerAvailableCapabilities GetAll(WebServerRequiredCapabilities reqs)
        {
            // The result has the per-app views but no findings: untested, no version text and a
            // null extension list.
            var caps = new WebServerAvailableCapabilities(reqs);
            return caps;
        }

        public void CopyFrom(WebServerAvailableCapabilities other)
        {
            // Views are rebuilt from the other object's requirements with this object as owner, so
            // they read the copied findings; Reqs itself stays this object's own.
            AvailableAppCapabilities = other.AvailableAppCapabilities == null ? null : other.Reqs.AppCapabilities.Select(req => new WebServerAvailableAppCapability(req.AppType, req.AppName, this, req)).ToArray();
            HasTestedPhpServer = other.HasTestedPhpServer;
            HasFileSystemWritePermissionsFromWithinPhp = other.HasFileSystemWritePermissionsFromWithinPhp;
            PhpServerVersionRaw = other.PhpServerVersionRaw;
            // A new array, so later replacing entries in one object's array leaves the other's
            // untouched.
            PhpExtensions = other.PhpExtensions == null ? null : new List<string>(other.PhpExtensions).ToArray();
        }


        public bool HasWritePermission(WebServerPhpWritePermission writePermission)
        {
            // One flag answers for every folder, since the test stores a single can-write result.
            return HasFileSystemWritePermissionsFromWithinPhp;
        }

        public bool GetFulfillsPhpRequirements(IRuntimeBusinessLogicHost host)
        {
            // All apps must pass; with no required apps the result is true.
            foreach (WebServerAvailableAppCapability availAppCap in this.AvailableAppCapabilities)
            {
                if (!availAppCap.GetFulfillsPhpRequirements(host)) return false;
            }

            return true;
        }
    }
}
