namespace acad_bimtools.Properties {
    /// <summary>
    ///   Trieda prostriedku so silnými typmi pre vyhľadávanie lokalizovaných reťazcov atď.
    /// </summary>
    // Táto trieda bola automaticky vygenerovaná triedou StronglyTypedResourceBuilder
    // pomocou generovania alebo opätovného generovania programu ResGen kvôli pridaniu či odstráneniu členov.
    // Ak chcete upraviť problémy, vyberte algoritmus ResGen, potom vykonajte opätovné vygenerovanie
    // .ResX súboru alebo ak chcete do VS pridať, pokračujte opätovným vytvorením projektu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        /// <summary>
        ///   Vracia objekt ResourceManager použitý touto triedou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("acad_bimtools.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Prepíše vlastnosť CurrentUICulture aktuálneho vlákna prostriedku pre
        ///   vyhľadávanie pomocou tejto triedy so silnými typmi.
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
        
        /// <summary>
        ///   Vyhľadá prepojenú ikonu typu System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon cadastre {
            get {
                object obj = ResourceManager.GetObject("cadastre", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Vyhľadá prepojenú ikonu typu System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon detail {
            get {
                object obj = ResourceManager.GetObject("detail", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Vyhľadá prepojenú ikonu typu System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon sandwich {
            get {
                object obj = ResourceManager.GetObject("sandwich", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Vyhľadá prepojenú ikonu typu System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon settings {
            get {
                object obj = ResourceManager.GetObject("settings", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
