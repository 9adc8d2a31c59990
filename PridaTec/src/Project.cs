/*
 * Project model bound to the user interface. It also finds the project's files on disk. Audio
 * files and speakers are kept in lazily created lists; the speaker lists are sorted with one
 * shared LocComparer on every read. The first audio file on the virtual track is the fusion file,
 * whose name leads getTranscriptionPath to an HTML or XML transcription, which may be decrypted
 * from an .ENC file for a secured project. AvancementP drives the computed texts PhaseCollecteP
 * and PhaseFiabilisationP and the ProjetValide flag, and its setter raises their change notices
 * too. IDataErrorInfo checks the alert mail addresses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace PridaTec
{
    /// <summary>
    /// Liste des avancements possibles dans le traitement d'un projet.
    /// </summary>
    public enum AvancementProjet
    {
        CollecteBandesEnAttente,
        CollecteBandesExecutee,
        SrapEnCours,
        FiabilisationEnAttente,
        FiabilisationEnCours,
        FiabilisationTerminee,
        ASupprimer,
        EnIdentification
    }

    public class Projet : BaseModel, IDataErrorInfo
    {
    #region "Private varible"
        /// <summary>
        /// Created on first use by locComparer and reused for every sort of the speaker lists.
        /// </summary>
        private LocComparer _locComparer;

        private string _referenceP;
        private bool _estModeleP;
        private string _SecurityPassword;

        private bool _EstSecuriseP;

        private string _titreP;
        private string _descriptionP;
        private string _dateCreationP;
        private string _dateModificationP;
        private bool _optionMailAlerteP;
        private string _mailAlertePrincipalP;
        private string _mailAlerteSecondaireP;
        private int _dureeAvantArchivageP;
        private AvancementProjet _avancementP;
        private string _nomValidateurP;
        private string _prenomValidateurP;
        private string _dateValidationP;
        private string _commentaireValidationP;


        /// <summary>
        /// Nullable, so "no position saved yet" stays distinct from position 0.
        /// </summary>
        private double? _DernierePositionLecture;
        private List<Locuteur> _AllLocuteurs;
        private AudioFiles _AudioFiles;

        public Projet()
            : base()
        {
        }
    #endregion
       


        public LocComparer locComparer
        {
            get
            {
                if (_locComparer == null)
                {
                    _locComparer = new LocComparer();
                }
                return _locComparer;
            }
        }

        /// <summary>
        /// Returns the first audio file whose NumeroPiste equals PISTE_VIRTUELLE (-1). If none is
        /// on that track, it returns null, and getTranscriptionPath then returns "".
        /// </summary>
        public FichierAudio FusionFile
        {
            get
            {
                if (AudioFiles == null) return null;
                for (int i = 0; i < AudioFiles.Count; i++)
                {
                    if (AudioFiles[i].NumeroPiste == FichierAudio.PISTE_VIRTUELLE)
                    {
                        return AudioFiles[i];
                    }
                }

                return null;
            }
        }

        //Projet Directory
        public string getDirectory(String ApplicationPath)
        {
            // For example, "C:\App" with ReferenceP "42" gives "C:\App\Projects\42". Path.Combine
            // throws if ReferenceP is null.
            return Path.Combine(ApplicationPath, "Projects", ReferenceP);
        }

        /// <summary>
        /// Returns the full path of an existing transcription file, or "" when none can be found or
        /// produced. Password is only used for a secured project.
        /// </summary>
        public string getTranscriptionPath(String ProjectTranscriptionPath, string Password = null)
        {
            if (FusionFile != null)
            {
                string theFile;
                string transmFileName = FusionFile.NomFA;
                
                // For example, fusion file "bande.wav" first looks for "bande.html" in the folder.
                // If that is absent, "bande.xml" is the target. An existing HTML file is always
                // preferred.
                string fullPathHTML = Path.ChangeExtension(transmFileName, ".html");
                if (File.Exists(Path.Combine(ProjectTranscriptionPath, fullPathHTML)))
                {
                    transmFileName = fullPathHTML;
                }
                else
                {
                    transmFileName = Path.ChangeExtension(transmFileName, ".xml");
                }
                theFile = Path.Combine(ProjectTranscriptionPath, transmFileName);

                // Only the file name chosen above is tested, so when the HTML file is absent this
                // checks the XML path.
                if (File.Exists(theFile))
                {
                    return theFile;
                }
                else 
                {
                    // Decryption is attempted only for a secured project and a supplied password.
                    // Otherwise a missing file ends in "".
                    if (EstSecuriseP && Password != null)
                    {
                        string[] allEncFiles = Directory.GetFiles(ProjectTranscriptionPath, "*.ENC", SearchOption.TopDirectoryOnly); 
                        if (allEncFiles.Length != 0)
                        {
                            // The first .ENC file and the first .pvk key found at the top level of
                            // the folder are used. Directory.GetFiles gives no ordering guarantee
                            // if several are present.
                            string[] allKeys = Directory.GetFiles(ProjectTranscriptionPath, "*.pvk", SearchOption.TopDirectoryOnly);

                            if(allKeys.Length != 0)
                                Crypto.Crypto.decrypterFichier(allKeys[0], allEncFiles[0], theFile, Password);
                            if (File.Exists(theFile))
                            {
                                return theFile;
                            }
                        }
                    }
                }
            }
            return "";

        }

        #region PROPERTIES"

        /// <summary>
        /// Gets or sets ReferenceP.
        /// </summary>
        public string ReferenceP
        {
            get { return _referenceP; }
            set { _referenceP = value; OnPropertyChanged("ReferenceP"); }
        }

        /// <summary>
        /// Gets or sets EstModeleP.
        /// </summary>
        public bool EstModeleP
        {
            get { return _estModeleP; }
            set { _estModeleP = value; OnPropertyChanged("EstModeleP"); }
        }

        /// <summary>
        /// Gets or sets SecurityPassword.
        /// </summary>
        public string SecurityPassword
        {
            get { return _SecurityPassword; }
            set { _SecurityPassword = value; OnPropertyChanged("SecurityPassword"); }
        }

        /// <summary>
        /// Gets or sets EstSecuriseP.
        /// </summary>
        public bool EstSecuriseP
        {
            get { return _EstSecuriseP; }
            set { _EstSecuriseP = value; OnPropertyChanged("EstSecuriseP"); }
        }


        /// <summary>
        /// Gets or sets TitreP.
        /// </summary>
        public string TitreP
        {
            get { return _titreP; }
            set { _titreP = value; OnPropertyChanged("TitreP"); }
        }

        /// <summary>
        /// Gets or sets DescriptionP.
        /// </summary>
        public string DescriptionP
        {
            get { return _descriptionP; }
            set { _descriptionP = value; OnPropertyChanged("DescriptionP"); }
        }

        /// <summary>
        /// Gets or sets DateCreationP.
        /// </summary>
        public string DateCreationP
        {
            get { return _dateCreationP; }
            set { _dateCreationP = value; OnPropertyChanged("DateCreationP"); }
        }

        /// <summary>
        /// Gets or sets DateModification.
        /// </summary>
        public string DateModificationP
        {
            get { return _dateModificationP; }
            set { _dateModificationP = value; OnPropertyChanged("DateModificationP"); }
        }

        /// <summary>
        /// Gets DateModification.
        /// </summary>
        public DateTime? DateModification
        {
            get
            {
                try
                {
                    // Parsed with System.Convert and the current culture on each read. Null stays
                    // null, and text that cannot be parsed gives null instead of an exception.
                    return DateModificationP == null ? (DateTime?)null : Convert.ToDateTime(DateModificationP);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets or sets OptionMailAlerteP.
        /// </summary>
        public bool OptionMailAlerteP
        {
            get { return _optionMailAlerteP; }
            set { _optionMailAlerteP = value; OnPropertyChanged("OptionMailAlerteP"); }
        }

        /// <summary>
        /// Gets or sets MailPrincipalP.
        /// </summary>
        public string MailAlertePrincipalP
        {
            get { return _mailAlertePrincipalP; }
            set { _mailAlertePrincipalP = value; OnPropertyChanged("MailAlertePrincipalP"); }
        }

        /// <summary>
        /// Gets or sets MailSecondaireP.
        /// </summary>
        public string MailAlerteSecondaireP
        {
            get { return _mailAlerteSecondaireP; }
            set { _mailAlerteSecondaireP = value; OnPropertyChanged("MailAlerteSecondaireP"); }
        }

        /// <summary>
        /// Gets or sets DureeAvantArchivageP.
        /// </summary>
        public int DureeAvantArchivageP
        {
            get { return _dureeAvantArchivageP; }
            set { _dureeAvantArchivageP = value; OnPropertyChanged("DureeAvantArchivageP"); }
        }

        /// <summary>
        /// Gets or sets AvancementP.
        /// </summary>
        public AvancementProjet AvancementP
        {
            get { return _avancementP; }
            // The three computed properties derive from AvancementP and have no setter of their
            // own, so this setter must raise their change notices for bindings to refresh.
            set
            {
                _avancementP = value;
                OnPropertyChanged("AvancementP");
                OnPropertyChanged("PhaseCollecteP");
                OnPropertyChanged("PhaseFiabilisationP");
                OnPropertyChanged("ProjetValide");
            }
        }

        /// <summary>
        /// Gets or sets NomValidateur.
        /// </summary>
        public string NomValidateurP
        {
            get { return _nomValidateurP; }
            set { _nomValidateurP = value; OnPropertyChanged("NomValidateurP"); }
        }

        /// <summary>
        /// Gets or sets PrenomValidateurP.
        /// </summary>
        public string PrenomValidateurP
        {
            get { return _prenomValidateurP; }
            set { _prenomValidateurP = value; OnPropertyChanged("PrenomValidateurP"); }
        }

        /// <summary>
        /// Gets or sets La Date.
        /// </summary>
        public string DateValidationP
        {
            get { return _dateValidationP; }
            set { _dateValidationP = value; OnPropertyChanged("DateValidationP"); }
        }

        /// <summary>
        /// Gets or sets CommentaireValidationP.
        /// </summary>
        public string CommentaireValidationP
        {
            get { return _commentaireValidationP; }
            set { _commentaireValidationP = value; OnPropertyChanged("CommentaireValidationP"); }
        }


        /// <summary>
        /// Gets or sets DernierePositionLecture.
        /// </summary>
        public double? DernierePositionLecture
        {
            get { return _DernierePositionLecture; }
            set { _DernierePositionLecture = value; OnPropertyChanged("DernierePositionLecture"); }
        }

        /// <summary>
        /// Gets la liste triée des locuteurs nommés.
        /// </summary>
        public List<Locuteur> NamedLocuteurs
        {
            get
            {
                List<Locuteur> retVal = new List<Locuteur>();

                // Reading AllLocuteurs sorts the stored list in place and never yields null, so
                // this loop works even before any speaker is added.
                foreach (Locuteur currentLocuteur in this.AllLocuteurs)
                {
                    if (currentLocuteur.isNamed)
                    {
                        retVal.Add(currentLocuteur);
                    }
                }
                // A new list is built on every read, so adding to or removing from the result does
                // not change the project.
                retVal.Sort(locComparer); //On renvoie la liste triée.
                return retVal;
            }
        }

        public List<Locuteur> AllLocuteurs
        {
            get
            {
                if (_AllLocuteurs == null)
                {
                    _AllLocuteurs = new List<Locuteur>();
                }
                // Sorts the stored list itself on every read, so callers always see it in
                // LocComparer order, and any index kept from before an insertion can point at
                // another speaker.
                _AllLocuteurs.Sort(locComparer); //On renvoie la liste triée.
                return _AllLocuteurs;
            }
            // Assigning null is allowed: the next read creates a new empty list. NamedLocuteurs is
            // notified too, since it is computed from this list.
            set
            {
                _AllLocuteurs = value;
                OnPropertyChanged("AllLocuteurs");
                OnPropertyChanged("NamedLocuteurs");
            }
        }

        /// <summary>
        /// Gets or sets leFichier Audio associé à ce document.
        /// </summary>
        public AudioFiles AudioFiles
        {
            // Never returns null, because an empty AudioFiles list is created on first read and
            // kept.
            get
            {
                if (_AudioFiles == null)
                {
                    _AudioFiles = new AudioFiles();
                }
                return _AudioFiles;
            }
            set
            {
                _AudioFiles = value;
                OnPropertyChanged("AudioFiles");
            }
        }

        /// <summary>
        /// Un texte en lecture seule qui indique : En attente ou Exécutée.
        /// </summary>
        public string PhaseCollecteP
        {
            get
            {
                // Every stage from CollecteBandesExecutee through FiabilisationTerminee reads
                // "Exécutée". ASupprimer and EnIdentification fall to the default and give "".
                switch (AvancementP)
                {
                    case AvancementProjet.CollecteBandesEnAttente:
                        return "En attente";
                    case AvancementProjet.CollecteBandesExecutee:
                        return "Exécutée";
                    case AvancementProjet.SrapEnCours:
                        return "Exécutée";
                    case AvancementProjet.FiabilisationEnAttente:
                        return "Exécutée";
                    case AvancementProjet.FiabilisationEnCours:
                        return "Exécutée";
                    case AvancementProjet.FiabilisationTerminee:
                        return "Exécutée";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Un texte en lecture seule qui indique : En attente, En cours ou Exécutée.
        /// </summary>
        public string PhaseFiabilisationP
        {
            get
            {
                // Stages before FiabilisationEnAttente give "", as do ASupprimer and
                // EnIdentification through the default case.
                switch (AvancementP)
                {
                    case AvancementProjet.CollecteBandesEnAttente:
                        return "";
                    case AvancementProjet.CollecteBandesExecutee:
                        return "";
                    case AvancementProjet.SrapEnCours:
                        return "";
                    case AvancementProjet.FiabilisationEnAttente:
                        return "En attente";
                    case AvancementProjet.FiabilisationEnCours:
                        return "En cours";
                    case AvancementProjet.FiabilisationTerminee:
                        return "Exécutée";
                    default:
                        return "";
                }

            }
        }

        /// <summary>
        /// Gets or sets ProjetValide.
        /// </summary>
        public bool ProjetValide
        {
            get { return AvancementP == AvancementProjet.FiabilisationTerminee; }
            // Setting false always moves the project to FiabilisationEnCours, whatever its earlier
            // stage, and setting true moves it to FiabilisationTerminee. Both go through the
            // AvancementP setter and its notices.
            set
            {
                if (value)
                {
                    AvancementP = AvancementProjet.FiabilisationTerminee;
                }
                else
                {
                    AvancementP = AvancementProjet.FiabilisationEnCours;
                }
                OnPropertyChanged("ProjetValide");
                OnPropertyChanged("AvancementP");
            }
        }

        #endregion

        #region Validation

        //Obliigé d'implanter la classe IDataErrorInfo pour gérer les erreurs dans le fichier XMAL.
        public string Error
        {
            get
            {
                // Asks the indexer with an empty name, which hits the default case, so the
                // object-level error is always empty and only per-property errors are reported.
                return this[string.Empty];
            }
        }

        public string this[string propertyName]
        {
            get
            {
                // A null name is turned into an empty one, so it goes to the default case and
                // returns no error.
                propertyName = propertyName ?? string.Empty;
                string retVal = string.Empty;
                switch (propertyName)
                {
                    case "MailAlertePrincipalP":
                        // The main address is checked only while mail alerts are on. Then it is
                        // required (blank or whitespace-only fails) and must pass
                        // IxneVio.Utils.CheckMailAddress.
                        if (this.OptionMailAlerteP)
                        {
                            if (this.MailAlertePrincipalP == null || this.MailAlertePrincipalP.Trim() == "")
                            {
                                retVal = "Zone de saisie obligatoire";
                            }
                            else
                            {
                                if (!IxneVio.Utils.CheckMailAddress(this.MailAlertePrincipalP))
                                {
                                    retVal = "Veuillez respecter le format suivant « xxx@xxx.xx ».";
                                }
                            }
                        }
                        break;
                    case "MailAlerteSecondaireP":
                        // The secondary address is optional. It is format-checked only when alerts
                        // are on and it is not null or empty.
                        if (this.OptionMailAlerteP && !string.IsNullOrEmpty(this.MailAlerteSecondaireP))
                        {
                            if (!IxneVio.Utils.CheckMailAddress(this.MailAlerteSecondaireP))
                            {
                                retVal = "Veuillez respecter le format suivant « xxx@xxx.xx ».";
                            }
                        }
                        break;
                    default:
                        retVal = string.Empty;
                        break;
                }
                return retVal;
            }
        }

        #endregion

    }
}
