/*
 * Per-user application settings read and written through one shared instance. Each property maps
 * to a string key in the ApplicationSettingsBase indexer and casts the stored value back to its
 * own type. Min and Max pairs give bounds for binder and frame thickness, DPI and vertical offset.
 * Other properties hold a printer border value, a minimal frame size and three Boolean flags.
 * Values changed at run time persist only if Save is called on the instance.
 */
namespace TreeBuilder.Settings {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class ApplicationSettings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Wrapped by Synchronized so calls from several threads are serialized on one instance;
        /// every reader shares this object through Default.
        /// </summary>
        private static ApplicationSettings defaultInstance = ((ApplicationSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ApplicationSettings())));
        
        /// <summary>
        /// Always returns the same wrapped instance created when the class is first used.
        /// </summary>
        public static ApplicationSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Defaults to 0.5 for a user with no saved value; the attribute string is converted to
        /// double when the setting is first read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double MinBinderThickness {
            get {
                // The key must match the property name exactly; a renamed key no longer finds its
                // setting, and a stored value of another type fails the cast.
                return ((double)(this["MinBinderThickness"]));
            }
            set {
                this["MinBinderThickness"] = value;
            }
        }
        
        /// <summary>
        /// Upper bound paired with MinBinderThickness; nothing here enforces that Min stays below
        /// Max.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double MaxBinderThickness {
            get {
                return ((double)(this["MaxBinderThickness"]));
            }
            set {
                this["MaxBinderThickness"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to 96, and MaxDpi to 2000; both are stored independently.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("96")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double MinDpi {
            get {
                return ((double)(this["MinDpi"]));
            }
            set {
                this["MinDpi"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double MaxDpi {
            get {
                return ((double)(this["MaxDpi"]));
            }
            set {
                this["MaxDpi"] = value;
            }
        }
        
        /// <summary>
        /// With MinFrameThickness (default 5) this gives a 5 to 100 default range; neither setter
        /// checks the other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double MaxFrameThickness {
            get {
                return ((double)(this["MaxFrameThickness"]));
            }
            set {
                this["MaxFrameThickness"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double MinFrameThickness {
            get {
                return ((double)(this["MinFrameThickness"]));
            }
            set {
                this["MinFrameThickness"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to 200, and MinVerticalOffset to 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double MaxVerticalOffset {
            get {
                return ((double)(this["MaxVerticalOffset"]));
            }
            set {
                this["MaxVerticalOffset"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double MinVerticalOffset {
            get {
                return ((double)(this["MinVerticalOffset"]));
            }
            set {
                this["MinVerticalOffset"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to 30; read back as a double like the other numeric settings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double PrinterBorders {
            get {
                return ((double)(this["PrinterBorders"]));
            }
            set {
                this["PrinterBorders"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to 10 and is independent of the frame thickness bounds.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double MinimalFrameSize {
            get {
                return ((double)(this["MinimalFrameSize"]));
            }
            set {
                this["MinimalFrameSize"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to True; the attribute string is parsed as a Boolean.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool CheckUpdates {
            get {
                return ((bool)(this["CheckUpdates"]));
            }
            set {
                this["CheckUpdates"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to False, so a user with no saved value starts with it off.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool RibbonMinimized {
            get {
                return ((bool)(this["RibbonMinimized"]));
            }
            set {
                this["RibbonMinimized"] = value;
            }
        }
        
        /// <summary>
        /// Starts true for a user with no saved value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool FirstTime {
            get {
                return ((bool)(this["FirstTime"]));
            }
            // Setting it false affects only the current session until Save is called.
            set {
                this["FirstTime"] = value;
            }
        }
    }
}
