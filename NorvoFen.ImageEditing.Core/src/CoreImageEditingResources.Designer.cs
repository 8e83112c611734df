namespace NorvoFen.ImageEditing.Core {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CoreImageEditingResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CoreImageEditingResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorvoFen.ImageEditing.Core.CoreImageEditingResources", typeof(CoreImageEditingResources).Assembly);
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
        
        internal static System.Drawing.Bitmap filter_none {
            get {
                object obj = ResourceManager.GetObject("filter_none", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string FilterNone {
            get {
                return ResourceManager.GetString("FilterNone", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap frame_07 {
            get {
                object obj = ResourceManager.GetObject("frame_07", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_alphaborders {
            get {
                object obj = ResourceManager.GetObject("frame_alphaborders", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_hm1 {
            get {
                object obj = ResourceManager.GetObject("frame_hm1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_hm2 {
            get {
                object obj = ResourceManager.GetObject("frame_hm2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_hm3 {
            get {
                object obj = ResourceManager.GetObject("frame_hm3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_hm4 {
            get {
                object obj = ResourceManager.GetObject("frame_hm4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_hm5 {
            get {
                object obj = ResourceManager.GetObject("frame_hm5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_none {
            get {
                object obj = ResourceManager.GetObject("frame_none", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_zeta_01 {
            get {
                object obj = ResourceManager.GetObject("frame_zeta_01", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_zeta_02 {
            get {
                object obj = ResourceManager.GetObject("frame_zeta_02", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_zeta_03 {
            get {
                object obj = ResourceManager.GetObject("frame_zeta_03", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_zeta_04 {
            get {
                object obj = ResourceManager.GetObject("frame_zeta_04", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_zeta_05 {
            get {
                object obj = ResourceManager.GetObject("frame_zeta_05", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap frame_zeta_06 {
            get {
                object obj = ResourceManager.GetObject("frame_zeta_06", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string FrameNone {
            get {
                return ResourceManager.GetString("FrameNone", resourceCulture);
            }
        }
        
        internal static string RotateInfo0 {
            get {
                return ResourceManager.GetString("RotateInfo0", resourceCulture);
            }
        }
        
        internal static string RotateInfo180 {
            get {
                return ResourceManager.GetString("RotateInfo180", resourceCulture);
            }
        }
        
        internal static string RotateInfo270 {
            get {
                return ResourceManager.GetString("RotateInfo270", resourceCulture);
            }
        }
        
        internal static string RotateInfo90 {
            get {
                return ResourceManager.GetString("RotateInfo90", resourceCulture);
            }
        }
        
        internal static string SizeInfo_Custom {
            get {
                return ResourceManager.GetString("SizeInfo_Custom", resourceCulture);
            }
        }
        
        internal static string SizeInfo_Large {
            get {
                return ResourceManager.GetString("SizeInfo_Large", resourceCulture);
            }
        }
        
        internal static string SizeInfo_Medium {
            get {
                return ResourceManager.GetString("SizeInfo_Medium", resourceCulture);
            }
        }
        
        internal static string SizeInfo_Original {
            get {
                return ResourceManager.GetString("SizeInfo_Original", resourceCulture);
            }
        }
        
        internal static string SizeInfo_Small {
            get {
                return ResourceManager.GetString("SizeInfo_Small", resourceCulture);
            }
        }
    }
}
