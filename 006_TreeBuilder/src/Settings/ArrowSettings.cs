/*
 * Per-user settings for arrows, shared through one synchronized default instance: stroke color,
 * thickness, dash pattern and vertical offset. Each property reads and writes the
 * ApplicationSettingsBase indexer under its own name and casts the result. Changes persist only
 * after Save is called.
 */
namespace TreeBuilder.Settings {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class ArrowSettings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wrapper, so concurrent readers and writers go through one serialized
        /// instance.
        /// </summary>
        private static ArrowSettings defaultInstance = ((ArrowSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ArrowSettings())));
        
        public static ArrowSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The default string is parsed as an ARGB hex color, here opaque black.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Windows.Media.Color Stroke {
            get {
                return ((global::System.Windows.Media.Color)(this["Stroke"]));
            }
            set {
                this["Stroke"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to 1.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double Thickness {
            get {
                return ((double)(this["Thickness"]));
            }
            set {
                this["Thickness"] = value;
            }
        }
        
        /// <summary>
        /// Unlike the other arrow settings it declares no default value attribute, so it has no
        /// configured initial dash pattern.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Windows.Media.DoubleCollection DashStyle {
            get {
                return ((global::System.Windows.Media.DoubleCollection)(this["DashStyle"]));
            }
            set {
                this["DashStyle"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to 0 and is kept separate from the offset bounds in ApplicationSettings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double VerticalOffset {
            get {
                return ((double)(this["VerticalOffset"]));
            }
            set {
                this["VerticalOffset"] = value;
            }
        }
    }
}
