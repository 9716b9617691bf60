namespace CTI {
    using System.Reflection;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CTIRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CTIRes() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CTI.CTIRes", typeof(CTIRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DialPhoneError {
            get {
                return ResourceManager.GetString("DialPhoneError", resourceCulture);
            }
        }
        
        internal static string DialPhoneErrorTitle {
            get {
                return ResourceManager.GetString("DialPhoneErrorTitle", resourceCulture);
            }
        }
        
        internal static string ErrorMessageTitle {
            get {
                return ResourceManager.GetString("ErrorMessageTitle", resourceCulture);
            }
        }
        
        internal static string ExceptionNoTAPILine {
            get {
                return ResourceManager.GetString("ExceptionNoTAPILine", resourceCulture);
            }
        }
        
        internal static string External {
            get {
                return ResourceManager.GetString("External", resourceCulture);
            }
        }
        
        internal static string Internal {
            get {
                return ResourceManager.GetString("Internal", resourceCulture);
            }
        }
        
        internal static string NotifyMenuAbout {
            get {
                return ResourceManager.GetString("NotifyMenuAbout", resourceCulture);
            }
        }
        
        internal static string NotifyMenuExit {
            get {
                return ResourceManager.GetString("NotifyMenuExit", resourceCulture);
            }
        }
        
        internal static string NotifyMenuHide {
            get {
                return ResourceManager.GetString("NotifyMenuHide", resourceCulture);
            }
        }
        
        internal static string NotifyMenuShow {
            get {
                return ResourceManager.GetString("NotifyMenuShow", resourceCulture);
            }
        }
        
        internal static string NotifyMenuStart {
            get {
                return ResourceManager.GetString("NotifyMenuStart", resourceCulture);
            }
        }
        
        internal static string NotifyMenuStop {
            get {
                return ResourceManager.GetString("NotifyMenuStop", resourceCulture);
            }
        }
        
        internal static string NotifyMenuTAPIReset {
            get {
                return ResourceManager.GetString("NotifyMenuTAPIReset", resourceCulture);
            }
        }
        
        internal static string NotifyPickUpPhone {
            get {
                return ResourceManager.GetString("NotifyPickUpPhone", resourceCulture);
            }
        }
        
        internal static string NotifyResetingTapi {
            get {
                return ResourceManager.GetString("NotifyResetingTapi", resourceCulture);
            }
        }
        
        internal static string NotifyTypePhoneNumber {
            get {
                return ResourceManager.GetString("NotifyTypePhoneNumber", resourceCulture);
            }
        }
        
        internal static string StartingTapi {
            get {
                return ResourceManager.GetString("StartingTapi", resourceCulture);
            }
        }
        
        internal static string UnknowName {
            get {
                return ResourceManager.GetString("UnknowName", resourceCulture);
            }
        }
    }
}
