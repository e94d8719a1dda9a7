namespace AtnActionTranslator_Windows.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up the images of the forms.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AtnActionTranslator_Windows.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap atn_loaded {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("atn_loaded", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap atncopy_loaded {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("atncopy_loaded", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap atncopy_notloaded {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("atncopy_notloaded", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap rule_loaded {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("rule_loaded", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap rule_notloaded {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("rule_notloaded", resourceCulture)));
            }
        }
    }
}
