namespace Mivetia.EasyScan.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MasterVoucherLabels {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MasterVoucherLabels() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivetia.EasyScan.Resources.MasterVoucherLabels", typeof(MasterVoucherLabels).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Type01 {
            get {
                return ResourceManager.GetString("Type01", resourceCulture);
            }
        }
        
        internal static string Type02 {
            get {
                return ResourceManager.GetString("Type02", resourceCulture);
            }
        }
        
        internal static string Type03 {
            get {
                return ResourceManager.GetString("Type03", resourceCulture);
            }
        }
        
        internal static string Type04 {
            get {
                return ResourceManager.GetString("Type04", resourceCulture);
            }
        }
        
        internal static string Type08 {
            get {
                return ResourceManager.GetString("Type08", resourceCulture);
            }
        }
        
        internal static string Type12 {
            get {
                return ResourceManager.GetString("Type12", resourceCulture);
            }
        }
        
        internal static string Type13 {
            get {
                return ResourceManager.GetString("Type13", resourceCulture);
            }
        }
        
        internal static string Type17 {
            get {
                return ResourceManager.GetString("Type17", resourceCulture);
            }
        }
        
        internal static string Type18 {
            get {
                return ResourceManager.GetString("Type18", resourceCulture);
            }
        }
        
        internal static string Type19 {
            get {
                return ResourceManager.GetString("Type19", resourceCulture);
            }
        }
        
        internal static string Type22 {
            get {
                return ResourceManager.GetString("Type22", resourceCulture);
            }
        }
        
        internal static string Type25 {
            get {
                return ResourceManager.GetString("Type25", resourceCulture);
            }
        }
    }
}
