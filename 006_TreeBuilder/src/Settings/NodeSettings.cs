/*
 * Per-user values that the .NET settings system keeps between runs, reached through one shared
 * Default instance. Each property reads and writes its value by name in the settings store and
 * casts it back to its WPF type. Properties with a default get it from the attribute's string,
 * converted to the property's type; FontFamily and TextDecorations have none.
 */
namespace TreeBuilder.Settings {
    
    
    /// <summary>
    /// The font of new nodes, with the same defaults as the index fonts.
    /// </summary>
    internal sealed partial class NodeSettings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// ApplicationSettingsBase.Synchronized wraps the single instance so it can be read and
        /// written from more than one thread.
        /// </summary>
        private static NodeSettings defaultInstance = ((NodeSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new NodeSettings())));
        
        public static NodeSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The default is an opaque black colour in the #AARRGGBB form.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        public global::System.Windows.Media.Color FontColor {
            get {
                // The indexer returns an object, so each getter casts it to the property's type;
                // setters store the value under the same key.
                return ((global::System.Windows.Media.Color)(this["FontColor"]));
            }
            set {
                this["FontColor"] = value;
            }
        }
        
        /// <summary>
        /// No default: null until saved, and callers then use their own font family.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Windows.Media.FontFamily FontFamily {
            get {
                return ((global::System.Windows.Media.FontFamily)(this["FontFamily"]));
            }
            set {
                this["FontFamily"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public double FontSize {
            get {
                return ((double)(this["FontSize"]));
            }
            set {
                this["FontSize"] = value;
            }
        }
        
        /// <summary>
        /// "Normal" is converted to the named stretch value; the style and weight below take the
        /// same name for their own normal value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.FontStretch FontStretch {
            get {
                return ((global::System.Windows.FontStretch)(this["FontStretch"]));
            }
            set {
                this["FontStretch"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.FontStyle FontStyle {
            get {
                return ((global::System.Windows.FontStyle)(this["FontStyle"]));
            }
            set {
                this["FontStyle"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.FontWeight FontWeight {
            get {
                return ((global::System.Windows.FontWeight)(this["FontWeight"]));
            }
            set {
                this["FontWeight"] = value;
            }
        }
        
        /// <summary>
        /// Like FontFamily it has no default value, so until one is saved callers get no collection
        /// from it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Windows.TextDecorationCollection TextDecorations {
            get {
                return ((global::System.Windows.TextDecorationCollection)(this["TextDecorations"]));
            }
            set {
                this["TextDecorations"] = value;
            }
        }
    }
}
