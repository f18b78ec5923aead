namespace TreeBuilder.Settings {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class FrameSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static FrameSettings defaultInstance = ((FrameSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new FrameSettings())));
        
        public static FrameSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        public global::System.Windows.Media.SolidColorBrush Brush {
            get {
                return ((global::System.Windows.Media.SolidColorBrush)(this["Brush"]));
            }
            set {
                this["Brush"] = value;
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
