namespace InTouch.App.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator"+"", "17.1.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoUpdateNotifications {
            get {
                return ((bool)(this["AutoUpdateNotifications"]));
            }
            set {
                this["AutoUpdateNotifications"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DismissHideInsteadOfClose {
            get {
                return ((bool)(this["DismissHideInsteadOfClose"]));
            }
            set {
                this["DismissHideInsteadOfClose"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::InTouch.App.Services.Shell.JumpLists.CustomJumpItem[] JumpItems {
            get {
                return ((global::InTouch.App.Services.Shell.JumpLists.CustomJumpItem[])(this["JumpItems"]));
            }
            set {
                this["JumpItems"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FilterOptions {
            get {
                return ((string)(this["FilterOptions"]));
            }
            set {
                this["FilterOptions"] = value;
            }
        }
    }
}
