namespace TreeBuilder.Settings {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class ImageSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ImageSettings defaultInstance = ((ImageSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ImageSettings())));
        
        public static ImageSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10,10,10,10")]
        public global::System.Windows.Thickness FrameThickness {
            get {
                return ((global::System.Windows.Thickness)(this["FrameThickness"]));
            }
            set {
                this["FrameThickness"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("220")]
        public double DpiX {
            get {
                return ((double)(this["DpiX"]));
            }
            set {
                this["DpiX"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("220")]
        public double DpiY {
            get {
                return ((double)(this["DpiY"]));
            }
            set {
                this["DpiY"] = value;
            }
        }
    }
}
