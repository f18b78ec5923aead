namespace TreeBuilder.Settings {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class IndexSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static IndexSettings defaultInstance = ((IndexSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new IndexSettings())));
        
        public static IndexSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Windows.Media.FontFamily UpperFontFamily {
            get {
                return ((global::System.Windows.Media.FontFamily)(this["UpperFontFamily"]));
            }
            set {
                this["UpperFontFamily"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        public global::System.Windows.Media.Color UpperFontColor {
            get {
                return ((global::System.Windows.Media.Color)(this["UpperFontColor"]));
            }
            set {
                this["UpperFontColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public double UpperFontSize {
            get {
                return ((double)(this["UpperFontSize"]));
            }
            set {
                this["UpperFontSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.FontStretch UpperFontStretch {
            get {
                return ((global::System.Windows.FontStretch)(this["UpperFontStretch"]));
            }
            set {
                this["UpperFontStretch"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.FontStyle UpperFontStyle {
            get {
                return ((global::System.Windows.FontStyle)(this["UpperFontStyle"]));
            }
            set {
                this["UpperFontStyle"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.FontWeight UpperFontWeight {
            get {
                return ((global::System.Windows.FontWeight)(this["UpperFontWeight"]));
            }
            set {
                this["UpperFontWeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Windows.TextDecorationCollection UpperTextDecorations {
            get {
                return ((global::System.Windows.TextDecorationCollection)(this["UpperTextDecorations"]));
            }
            set {
                this["UpperTextDecorations"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Windows.Media.FontFamily LowerFontFamily {
            get {
                return ((global::System.Windows.Media.FontFamily)(this["LowerFontFamily"]));
            }
            set {
                this["LowerFontFamily"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        public global::System.Windows.Media.Color LowerFontColor {
            get {
                return ((global::System.Windows.Media.Color)(this["LowerFontColor"]));
            }
            set {
                this["LowerFontColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public double LowerFontSize {
            get {
                return ((double)(this["LowerFontSize"]));
            }
            set {
                this["LowerFontSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.FontStretch LowerFontStretch {
            get {
                return ((global::System.Windows.FontStretch)(this["LowerFontStretch"]));
            }
            set {
                this["LowerFontStretch"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Italic")]
        public global::System.Windows.FontStyle LowerFontStyle {
            get {
                return ((global::System.Windows.FontStyle)(this["LowerFontStyle"]));
            }
            set {
                this["LowerFontStyle"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.FontWeight LowerFontWeight {
            get {
                return ((global::System.Windows.FontWeight)(this["LowerFontWeight"]));
            }
            set {
                this["LowerFontWeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Windows.TextDecorationCollection LowerTextDecorations {
            get {
                return ((global::System.Windows.TextDecorationCollection)(this["LowerTextDecorations"]));
            }
            set {
                this["LowerTextDecorations"] = value;
            }
        }
    }
}
