// Resources class of NorvoFen.LicensingV12, with the entries that its code reads (Resources.resx beside it).
namespace NorvoFen.LicensingV12.Properties {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("NorvoFen.LicensingV12.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Project Folders
        /// </summary>
        internal static string FeatureTypes_LimitCountProjectFolders {
            get {
                return ResourceManager.GetString("FeatureTypes_LimitCountProjectFolders", resourceCulture);
            }
        }
    }
}
