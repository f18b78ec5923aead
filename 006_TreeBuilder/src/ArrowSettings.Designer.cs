namespace TreeBuilder {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class ArrowSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ArrowSettings defaultInstance = ((ArrowSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ArrowSettings())));
        
        public static ArrowSettings Default {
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
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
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
