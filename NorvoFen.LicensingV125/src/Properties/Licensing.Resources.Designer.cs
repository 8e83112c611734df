#pragma warning disable 1591

namespace NorvoFen.LicensingV125.Properties {
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorvoFen.LicensingV125.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen
        ///   Threads für alle Ressourcenzuordnungen, die diese stark typisierte
        ///   Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Pages ähnelt.
        /// </summary>
        internal static string FeatureTypes_LimitCountPages {
            get {
                return ResourceManager.GetString("FeatureTypes_LimitCountPages", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Project Folders ähnelt.
        /// </summary>
        internal static string FeatureTypes_LimitCountProjectFolders {
            get {
                return ResourceManager.GetString("FeatureTypes_LimitCountProjectFolders", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Widgets ähnelt.
        /// </summary>
        internal static string FeatureTypes_LimitCountWidgets {
            get {
                return ResourceManager.GetString("FeatureTypes_LimitCountWidgets", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error code ähnelt.
        /// </summary>
        internal static string LicenseActivationFailedException_LicenseActivationFailedException_Error_code {
            get {
                return ResourceManager.GetString("LicenseActivationFailedException_LicenseActivationFailedException_Error_code" +
                        "", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die {0} {1} (Error code: &apos;{2}&apos;) ähnelt.
        /// </summary>
        internal static string LicenseActivationFailedException_Message__0__1_Error_code____2__ {
            get {
                return ResourceManager.GetString("LicenseActivationFailedException_Message__0__1_Error_code____2__", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Expire date must be between {0} and {1} ähnelt.
        /// </summary>
        internal static string LicenseKeyer_CreateKey_Expire_date_must_be_between__0__and__1__ {
            get {
                return ResourceManager.GetString("LicenseKeyer_CreateKey_Expire_date_must_be_between__0__and__1__", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alphabet: Duplicate character &apos;{0}&apos; ähnelt.
        /// </summary>
        internal static string LicenseKeyer_SetAlphabet_Alphabet__Duplicate_character___0___ {
            get {
                return ResourceManager.GetString("LicenseKeyer_SetAlphabet_Alphabet__Duplicate_character___0___", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alphabet: Invalid length, must be 36. ähnelt.
        /// </summary>
        internal static string LicenseKeyer_SetAlphabet_Alphabet__Invalid_length__must_be_36_ {
            get {
                return ResourceManager.GetString("LicenseKeyer_SetAlphabet_Alphabet__Invalid_length__must_be_36_", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Activation failed. ähnelt.
        /// </summary>
        internal static string LicenseManager_doActivateLicense_Activation_failed_ {
            get {
                return ResourceManager.GetString("LicenseManager_doActivateLicense_Activation_failed_", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Activation in process... ähnelt.
        /// </summary>
        internal static string LicenseManager_doActivateLicense_Activation_process_in_operation___ {
            get {
                return ResourceManager.GetString("LicenseManager_doActivateLicense_Activation_process_in_operation___", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Activation successfully completed. ähnelt.
        /// </summary>
        internal static string LicenseManager_doActivateLicense_Activation_successfully_completed_ {
            get {
                return ResourceManager.GetString("LicenseManager_doActivateLicense_Activation_successfully_completed_", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Connection error. Please provide proxy server if present.... ähnelt.
        /// </summary>
        internal static string LicenseManager_doActivateLicense_Connection_error__Please_provide_proxy_server_if_present_ {
            get {
                return ResourceManager.GetString("LicenseManager_doActivateLicense_Connection_error__Please_provide_proxy_server_if_" +
                        "present_", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Final activation handshake in progress... ähnelt.
        /// </summary>
        internal static string LicenseManager_doActivateLicense_Final_activation_handshake_in_progress___ {
            get {
                return ResourceManager.GetString("LicenseManager_doActivateLicense_Final_activation_handshake_in_progress___", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid activation code. ähnelt.
        /// </summary>
        internal static string LicenseManager_doActivateLicense_Invalid_activation_code_ {
            get {
                return ResourceManager.GetString("LicenseManager_doActivateLicense_Invalid_activation_code_", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die License activation failed. ähnelt.
        /// </summary>
        internal static string LicenseManager_doActivateLicense_License_activation_failed_ {
            get {
                return ResourceManager.GetString("LicenseManager_doActivateLicense_License_activation_failed_", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Trying to activate your license... ähnelt.
        /// </summary>
        internal static string LicenseManager_doActivateLicense_Trying_to_activate_your_license___ {
            get {
                return ResourceManager.GetString("LicenseManager_doActivateLicense_Trying_to_activate_your_license___", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deactivation failed. ähnelt.
        /// </summary>
        internal static string LicenseManager_doDeactivateLicense_Deactivation_failed_ {
            get {
                return ResourceManager.GetString("LicenseManager_doDeactivateLicense_Deactivation_failed_", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die License deactivation failed. ähnelt.
        /// </summary>
        internal static string LicenseManager_doDeactivateLicense_License_deactivation_failed_ {
            get {
                return ResourceManager.GetString("LicenseManager_doDeactivateLicense_License_deactivation_failed_", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZP® Designer Settings store error: No IAppHostConnector set up to restore license. ähnelt.
        /// </summary>
        internal static string LicenseManager_RestoreLicenseFromPersistentStorage_ {
            get {
                return ResourceManager.GetString("LicenseManager_RestoreLicenseFromPersistentStorage_", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZP® Designer Settings store error: No IAppHostConnector set up to store license. ähnelt.
        /// </summary>
        internal static string LicenseManager_StoreLicenseToPersistentStorage_ {
            get {
                return ResourceManager.GetString("LicenseManager_StoreLicenseToPersistentStorage_", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
