/*
 * Stores per-user drawing settings for a triangle: stroke colour, line thickness and dash pattern.
 * Each property reads and writes a named entry through the ApplicationSettingsBase indexer, and
 * Default hands out one shared instance.
 */
namespace TreeBuilder.Settings {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class TriangleSettings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the single instance so the indexer can be used from more than one
        /// thread.
        /// </summary>
        private static TriangleSettings defaultInstance = ((TriangleSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new TriangleSettings())));
        
        public static TriangleSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        public global::System.Windows.Media.Color Stroke {
            get {
                return ((global::System.Windows.Media.Color)(this["Stroke"]));
            }
            set {
                this["Stroke"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double Thickness {
            get {
                return ((double)(this["Thickness"]));
            }
            set {
                this["Thickness"] = value;
            }
        }
        
        /// <summary>
        /// Unlike Stroke and Thickness, this property has no default attribute, so callers should
        /// expect it to hold no value until one is assigned and saved.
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
    }
}
