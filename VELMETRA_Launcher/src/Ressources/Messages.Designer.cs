namespace VELMETRA_Launcher.Ressources {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Messages() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("VELMETRA_Launcher.Ressources.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string APPLICATION_TITLE {
            get {
                return ResourceManager.GetString("APPLICATION_TITLE", resourceCulture);
            }
        }

        internal static string MESSAGE_DEJALANCE {
            get {
                return ResourceManager.GetString("MESSAGE_DEJALANCE", resourceCulture);
            }
        }

        internal static string CHARGEMENT_INIT_VERIF_CONFIG {
            get {
                return ResourceManager.GetString("CHARGEMENT_INIT_VERIF_CONFIG", resourceCulture);
            }
        }

        internal static string BDD_INVALIDE_TITLE {
            get {
                return ResourceManager.GetString("BDD_INVALIDE_TITLE", resourceCulture);
            }
        }

        internal static string BDD_INVALIDE_MESSAGE {
            get {
                return ResourceManager.GetString("BDD_INVALIDE_MESSAGE", resourceCulture);
            }
        }

        internal static string REPERTOIRE_INVALIDE_TITLE {
            get {
                return ResourceManager.GetString("REPERTOIRE_INVALIDE_TITLE", resourceCulture);
            }
        }

        internal static string REPERTOIRE_INVALIDE_MESSAGE {
            get {
                return ResourceManager.GetString("REPERTOIRE_INVALIDE_MESSAGE", resourceCulture);
            }
        }

        internal static string CHARGEMENT_INIT_RECHERCHE_CNX_RESEAU {
            get {
                return ResourceManager.GetString("CHARGEMENT_INIT_RECHERCHE_CNX_RESEAU", resourceCulture);
            }
        }

        internal static string CHARGEMENT_CNX_RESEAU_TROUVE {
            get {
                return ResourceManager.GetString("CHARGEMENT_CNX_RESEAU_TROUVE", resourceCulture);
            }
        }

        internal static string CHARGEMENT_INIT_VERIF_LICENCE {
            get {
                return ResourceManager.GetString("CHARGEMENT_INIT_VERIF_LICENCE", resourceCulture);
            }
        }

        internal static string LICENCE_EXPIRE_MESSAGE {
            get {
                return ResourceManager.GetString("LICENCE_EXPIRE_MESSAGE", resourceCulture);
            }
        }

        internal static string RAPPROCHEMENT_ADMIN_MESSAGE {
            get {
                return ResourceManager.GetString("RAPPROCHEMENT_ADMIN_MESSAGE", resourceCulture);
            }
        }

        internal static string DONNEES_IDENTIFICATION_INCORRECT {
            get {
                return ResourceManager.GetString("DONNEES_IDENTIFICATION_INCORRECT", resourceCulture);
            }
        }

        internal static string CHARGEMENT_LANCEMENT_APPLICATION {
            get {
                return ResourceManager.GetString("CHARGEMENT_LANCEMENT_APPLICATION", resourceCulture);
            }
        }

        internal static string MESSAGE_APPLICATION_NOTFOUND {
            get {
                return ResourceManager.GetString("MESSAGE_APPLICATION_NOTFOUND", resourceCulture);
            }
        }

        internal static string OACT_LAUNCHER_OACT_VERSION_DIFFERENTE {
            get {
                return ResourceManager.GetString("OACT_LAUNCHER_OACT_VERSION_DIFFERENTE", resourceCulture);
            }
        }
    }
}
