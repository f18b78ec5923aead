namespace TreeBuilder.Settings {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class LineSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static LineSettings defaultInstance = ((LineSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new LineSettings())));
        
        public static LineSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        public global::System.Windows.Media.Color Stroke {
            get {
                return ((global::System.Windows.Media.Color)(this["Stroke"]));
            }
            set {
                this["Stroke"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double Thickness {
            get {
                return ((double)(this["Thickness"]));
            }
            set {
                this["Thickness"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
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
