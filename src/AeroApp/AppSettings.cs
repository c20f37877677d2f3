/*
 * Exposes four read-only, application-scoped string settings through one synchronized instance
 * that the whole program shares via Default. Three of the getters build their lookup key by
 * calling StringDecoder.Decode on every read, while FtpAddress uses its literal key. The
 * attributes give a default of "1.0" for the three version settings.
 */
using System.Configuration;

namespace AeroApp
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class AppSettings : System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized, and
        /// the instance is created once when the type initializes.
        /// </summary>
        private static AppSettings defaultInstance = ((AppSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AppSettings())));
        
        public static AppSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0")]
        public string sKeyProVersion {
            get {
                // The indexer receives Decode's output rather than the literal, so that output has
                // to match a defined settings property for the read to succeed.
                return ((string)(this[StringDecoder.Decode("disc")]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0")]
        public string sKeyCryVersion {
            get {
                return ((string)(this[StringDecoder.Decode("aeroSignCRVersion")]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0")]
        public string sKeyHWVersion {
            get {
                return ((string)(this[StringDecoder.Decode("sKeyHWVersion")]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FtpAddress {
            // There is no setter, because application-scoped values can only be read at run time.
            get {
                return ((string)(this["FtpAddress"]));
            }
        }
    }
}
