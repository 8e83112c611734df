namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Template {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TemplateUpgradingResources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TemplateUpgradingResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorvoFen.RuntimeBusinessLogic.Upgrading.Template.TemplateUpgradingResources", typeof(TemplateUpgradingResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DirectoryDoesNotExist {
            get {
                return ResourceManager.GetString("DirectoryDoesNotExist", resourceCulture);
            }
        }
        
        internal static string NoGridsXmlNode {
            get {
                return ResourceManager.GetString("NoGridsXmlNode", resourceCulture);
            }
        }
        
        internal static string NoRootXmlElement {
            get {
                return ResourceManager.GetString("NoRootXmlElement", resourceCulture);
            }
        }
        
        internal static string NoTemplateMdbFile {
            get {
                return ResourceManager.GetString("NoTemplateMdbFile", resourceCulture);
            }
        }
        
        internal static string NoTextsXmlNode {
            get {
                return ResourceManager.GetString("NoTextsXmlNode", resourceCulture);
            }
        }
        
        internal static string OpenInPreviousVersion {
            get {
                return ResourceManager.GetString("OpenInPreviousVersion", resourceCulture);
            }
        }
        
        internal static string Str_TemplateProjectUpgradeConverter_PerformUpdateToVersion10_News {
            get {
                return ResourceManager.GetString("Str_TemplateProjectUpgradeConverter_PerformUpdateToVersion10_News", resourceCulture);
            }
        }
        
        internal static string TextTemplateNameTypeNotFound {
            get {
                return ResourceManager.GetString("TextTemplateNameTypeNotFound", resourceCulture);
            }
        }
        
        internal static string WebDatabaseTooNewByDatabaseVersion {
            get {
                return ResourceManager.GetString("WebDatabaseTooNewByDatabaseVersion", resourceCulture);
            }
        }
        
        internal static string WrongEncoding {
            get {
                return ResourceManager.GetString("WrongEncoding", resourceCulture);
            }
        }
    }
}
