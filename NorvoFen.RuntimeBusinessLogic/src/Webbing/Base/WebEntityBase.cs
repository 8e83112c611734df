/*
 * Gives a web object an owning WebProject and turns its values into XML and back. StoreValues()
 * builds a document with a single root element and hands that element to the virtual
 * StoreValues(XmlElement) overload for subclasses to fill. LoadValues(string) parses such text and
 * passes the /root node back to LoadValues(XmlNode). Two static helpers write a name/value
 * dictionary as settings/add elements and read it back. The project can be set by the constructor,
 * the WebProject setter, ChangeWebProject, or CopyFrom, which only fills it while it is still
 * null.
 */
using System.Diagnostics;
using System.Xml;
using Newtonsoft.Json;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Mergers;
using Directory=System.IO.Directory;
using File=System.IO.File;
using Path=System.IO.Path;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Base;
public class WebEntityBase : WebObjectBase
{
    [JsonIgnore]
    private WebProject _project;
    /// <summary>
    /// The project may be null here; CopyFrom can fill it in later from another entity.
    /// </summary>
    protected WebEntityBase(WebProject project)
    {
        _project = project;
    }

    [JsonIgnore]
    public WebProject WebProject { [DebuggerHidden] get => _project; [DebuggerHidden] set => _project = value; }

    public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
    {
        base.CopyFrom(source, storeInformation);

        // ReSharper disable once SwitchStatementMissingSomeEnumCasesNoDefault
        // ReSharper disable once SwitchStatementHandlesSomeKnownEnumValuesWithDefault
        if (_project == null)
        {
            // Only a WebEntityBase source carries a project, so any other WebObjectBase source
            // leaves _project null.
            switch (source)
            {
                case WebEntityBase srcEntity:
                {
                    _project = srcEntity._project;

                    break;
                }
            }
        }
    }


    protected void LoadValues(string values)
    {
        // Null or empty text is ignored and the current values stay as they are; text without a
        // /root element is ignored too.
        if (!string.IsNullOrEmpty(values))
        {
            var doc = new XmlDocument();
            // Text that is still malformed after cleaning makes LoadXml throw, and nothing here
            // catches it.
            doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
            var root = doc.SelectSingleNode("/root");
            if (root != null)
            {
                LoadValues(root);
            }
        }
    }

    /// <summary>
    /// Produces the text that LoadValues(string) reads back: a root element whose content comes
    /// from the StoreValues(XmlElement) override.
    /// </summary>
    protected virtual string StoreValues()
    {
        var doc = Ralvenor.VoyagerLibrary.Common.XmlHelper.CreateDocument();
        var root = doc.CreateElement("root");
        doc.AppendChild(root);
        StoreValues(root);

        return doc.OuterXml;
    }

    /// <summary>
    /// Returns an empty dictionary for null or empty input, or when IsValidXml rejects the text;
    /// context only goes into the message passed to that check. Each /settings/add element adds its
    /// name attribute as key and its inner text as value. Elements without a name are skipped, and
    /// a repeated name overwrites the earlier one. For example, two add elements named "a" holding
    /// 1 and then 2 give a=2.
    /// </summary>
    public static StringStringDictionary LoadDynamicSettings(string values, string context=null)
    {
        var ret = new StringStringDictionary();
        if (!string.IsNullOrEmpty(values))
        {
            if (ProducerXmlExtensions.IsValidXml(values, "LoadDynamicSettings mit Kontext „" + context + "“."))
            {
                var doc = new XmlDocument();
                doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

                var addNodes = doc.SelectNodes("/settings/add");
                if (addNodes != null)
                {
                    foreach (XmlNode addNode in addNodes)
                    {
                        if (addNode.Attributes != null)
                        {
                            string name, value;
                            Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out name, addNode.Attributes["name"]);
                            // InnerText of an empty element is an empty string, so values read
                            // here are never null.
                            value = addNode.InnerText;
                            if (name != null)
                            {
                                ret[name] = value;
                            }
                        }
                    }
                }
            }
        }
        return ret;
    }
    
    /// <summary>
    /// A null dictionary gives an empty settings document. Entries with a null value are dropped,
    /// so after a round trip through LoadDynamicSettings those keys are missing rather than null.
    /// </summary>
    public static string StoreDynamicSettings(StringStringDictionary dynamicSettings)
    {
        var doc = Ralvenor.VoyagerLibrary.Common.XmlHelper.CreateDocument();
        var settingsNode = doc.CreateElement("settings");
        doc.AppendChild(settingsNode);
        if (dynamicSettings != null)
        {
            var keys = dynamicSettings.Keys.ToArray();
            foreach (var key in keys)
            {
                var val = dynamicSettings[key];
                if (val != null)
                {
                    XmlElement addNode;
                    settingsNode.AppendChild(addNode = doc.CreateElement("add"));
                    addNode.SetAttribute("name", key);
                    addNode.InnerText = val;
                }
            }
        }
        return doc.OuterXml;
    }

    /// <summary>
    /// Unlike CopyFrom, this replaces the project in every case, also with null.
    /// </summary>
    public void ChangeWebProject(WebProject webProject)
    {
        _project = webProject;
    }
}
