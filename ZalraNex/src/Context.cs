/*
 * Holds application-wide state in one lazily created instance: cached parameters, the current
 * project with its speakers and audio files, the project and audio file lists, the current contact
 * and licence, and a cached connectivity result. The settable properties raise PropertyChanged. It
 * also fronts SRAP.Instance. QueueFile decides whether to also send the unsplit original audio.
 * UnqueueFile and getAvancement rebuild file paths from the application files path and the project
 * reference. sendUserTranscription forwards a corrected transcription. getTranscriptionPath finds
 * a project's transcription, renaming a file on disk when needed. Many members go through
 * Context.Current instead of this; once Current has been created, both refer to the same object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using PridaTec;
using IxneVio;
using SELLELIN;
using OACT_Licence;
using OACTHtmlEditor;

namespace ZalraNex{
    public class Context : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the Current getter on first access; the private constructor keeps it the
        /// only instance reachable through Current.
        /// </summary>
        private static Context _current;
        private ParameterController _ParameterController;
        /// <summary>
        /// Cache of parameter values by key, filled by Parameters; ClearParameters sets it to null
        /// so the next reads load again.
        /// </summary>
        private Dictionary<Parameter.ApplicationParameters, string> _Parameters;
        private Projet _CurrentProject;
        private List<Projet> _ProjectList;
        private AudioFiles _AudioFileList;
        private Contact _CurrentContact;
        private OACTHtmlEditor.OACTHtmlEditor _HtmlEditor;
        /// <summary>
        /// Null means connectivity has not been tested yet; isInternetConnected sets it once and
        /// reuses it for the life of the instance.
        /// </summary>
        private bool? _isInternetConnected;

        public static Context Current
        {
            get
            {
                // The constructor runs here and already reads CurrentContact and CurrentLicence
                // before _current is assigned.
                if (_current == null)
                {
                    _current = new Context();
                }
                return _current;
            }
        }

        /// <summary>
        /// Creates the controller and the cache on first use. The first request for a key loads its
        /// value and stores it, and later requests return the stored value. For
        /// ApplicationFilesPath, a value from Utils.getValueFromDbConfigFile, looked up under the
        /// key name "ApplicationFilesPath", takes precedence; the parameter store is read only when
        /// that returns null.
        /// </summary>
        public string Parameters(Parameter.ApplicationParameters ParameterKey)
        {
            if (_ParameterController == null)
            {
                _ParameterController = new ParameterController();
            }
            if (_Parameters == null)
            {
                _Parameters = new Dictionary<Parameter.ApplicationParameters, string>();
            }
            if (!_Parameters.ContainsKey(ParameterKey))
            {
                string ParameterValue;
                if (ParameterKey == Parameter.ApplicationParameters.ApplicationFilesPath) // si le paramètre est le chemin des projets,
                {
                    ParameterValue = Utils.getValueFromDbConfigFile(Parameter.ApplicationParameters.ApplicationFilesPath.ToString()); // on va voir si un paramètre de configuration 
                    // ne prend pas le dessus pour isoler les projets de l'application. Cela va être le chemin VISTA_ProjectsDir passé en paramètre
                    if (ParameterValue == null)
                    {
                        ParameterValue=_ParameterController.getValue(ParameterKey);
                    }
                }
                else
                {
                    ParameterValue=_ParameterController.getValue(ParameterKey);
                }
                // A null value is stored too, so a missing parameter is not looked up again until
                // ClearParameters is called.
                _Parameters.Add(ParameterKey, ParameterValue);
            }
            return _Parameters[ParameterKey];
        }

        /// <summary>
        /// Drops only the cached values; the ParameterController is kept and reused.
        /// </summary>
        public void ClearParameters()
        {
            _Parameters = null;
        }

        /// <summary>
        /// Returns SRAP.Instance each time; this class keeps no SRAP reference of its own.
        /// </summary>
        public SRAP SRAP
        {
            get { return SRAP.Instance; }
           
        }

        /// <summary>
        /// The setter stores the project, raises PropertyChanged, and then fills the project's
        /// AllLocuteurs and AudioFiles. Subscribers are notified before those two lists are loaded.
        /// Assigning null still notifies but loads nothing.
        /// </summary>
        public Projet CurrentProject
        {
            get
            {
                return _CurrentProject;
            }
            set
            {
                this._CurrentProject = value;
                this.OnPropertyChanged("CurrentProject");
                this.InitCurrentLocuteurs();
                this.InitCurrentAudioFiles();
            }
        }

        /// <summary>
        /// Loaded from getActiveProjects on the first read only; assigning null makes the next read
        /// load it again.
        /// </summary>
        public List<Projet> ProjectList
        {
            get
            {
                if (_ProjectList == null)
                {
                    _ProjectList = new ProjectController().getActiveProjects();
                }
                return _ProjectList;
            }
            set
            {
                _ProjectList = value;
                this.OnPropertyChanged("ProjectList");
            }
        }

        /// <summary>
        /// Loaded from getAudioFiles on the first read; this list does not depend on
        /// CurrentProject, and assigning null makes the next read load it again.
        /// </summary>
        public AudioFiles AudioFileList
        {
            get
            {
                if (_AudioFileList == null)
                {
                    _AudioFileList = new AudioFileController().getAudioFiles();
                }
                return _AudioFileList;
            }
            set
            {
                _AudioFileList = value;
                this.OnPropertyChanged("AudioFileList");
            }
        }

        /// <summary>
        /// Récupère le contact de l'utilisateur connecté.
        /// </summary>
        public Contact CurrentContact
        {
            // A null result from getContact is not kept, so every read calls getContact again
            // until a contact is found.
            get
            {
                if (_CurrentContact == null)
                {
                    _CurrentContact = (new ContactController()).getContact();
                }
                return _CurrentContact;
            }
        }

        /// <summary>
        /// Calls Licence.getInstance on every read with the contact code (null when there is no
        /// contact) and the Cle_Licence parameter; nothing is cached in this class.
        /// </summary>
        public Licence CurrentLicence
        {
            get{
                return Licence.getInstance(CurrentContact == null ? null : CurrentContact.CodeContact, Parameters(Parameter.ApplicationParameters.Cle_Licence), null);
            }
        }

        public OACTHtmlEditor.OACTHtmlEditor HtmlEditor
        {
            get
            {
                return _HtmlEditor;
            }
            set
            {
                _HtmlEditor = value;
            }
        }

        /// <summary>
        /// Private, so instances are only made through Current; SRAP is initialized here only when
        /// a contact is found, and is not initialized by this constructor otherwise.
        /// </summary>
        private Context()
        {
            this._isInternetConnected = null;
            
            if (CurrentContact != null)
            {
                SRAP.Instance.Initialize(this.CurrentLicence, CurrentContact.CodeContact, false);
            }
        }

        public void LoadParameters()
        {
        }

        /// <summary>
        /// Does nothing without a current project; the CurrentProject setter calls it, and it is
        /// public so callers can reload speakers for the same project.
        /// </summary>
        public void InitCurrentLocuteurs()
        {
            if (CurrentProject != null)
            {
                CurrentProject.AllLocuteurs = (new LocuteurController()).getLocuteursByProject(CurrentProject);
            }
        }

        /// <summary>
        /// Does nothing without a current project; replaces the project's AudioFiles with a fresh
        /// list loaded by the project.
        /// </summary>
        public void InitCurrentAudioFiles()
        {
            if (CurrentProject != null)
            {
                CurrentProject.AudioFiles = (new AudioFileController()).getAudioFilesByProject(CurrentProject);
            }
        }

        //Cette méthode met à jour l'objet global Context.AudioFileList ou Context.CurrentProject.AudioFiles selon si la méthode est appelée à partir d'un projet (QueueFile) ou globalement.
        //L'avancement peut être redémarré du début du projet, mais pas recommencé puisqu'on n'envoie pas l'ID Job à SRAP pour traiter le fichier
        public FichierAudio updateAvancement(string _NomFichierAudio, AvancementFichierAudio _avancement)
        {
            // Each entry in AudioFileList whose NomFA matches gets the new progress, and the last
            // such entry is returned. Matching entries of the current project's list are updated
            // too but are never returned. The result is null when the name is missing from
            // AudioFileList, even if the project list has it. Names are compared exactly.
            FichierAudio a_fichierAudio = null;

            // Reading AudioFileList loads it on first use, so this method can trigger a full load
            // of audio files.
            for (int i = 0; i < Context.Current.AudioFileList.Count; i++)
            {
                if (Context.Current.AudioFileList[i].NomFA == _NomFichierAudio)
                {
                    Context.Current.AudioFileList[i].AvancementFA = _avancement;
                    a_fichierAudio = Context.Current.AudioFileList[i];
                }
            }

            // Both lists are updated by name, so this works whether or not they hold the same
            // objects.
            if (Context.Current.CurrentProject != null)
            {
                for (int j = 0; j < Context.Current.CurrentProject.AudioFiles.Count; j++)
                {
                    if (Context.Current.CurrentProject.AudioFiles[j].NomFA == _NomFichierAudio)
                    {
                        Context.Current.CurrentProject.AudioFiles[j].AvancementFA = _avancement;
                    }
                }
            }

            return a_fichierAudio;
        }

        //Cette méthode met à jour l'objet global Context.AudioFileList ou Context.CurrentProject.AudioFiles selon si la méthode est appelée à partir d'un projet (QueueFile) ou globalement.
        public FichierAudio AddIDJobToFichierAudio(string _nomFichierAudio, string _idJob)
        {
            // Same lookup as updateAvancement but sets IdJobFA: the last match in AudioFileList is
            // returned, project matches are updated, and the result is null when AudioFileList has
            // no match.
            FichierAudio a_fichierAudio = null;

            for (int i = 0; i < Context.Current.AudioFileList.Count; i++)
            {
                if (Context.Current.AudioFileList[i].NomFA == _nomFichierAudio)
                {
                    Context.Current.AudioFileList[i].IdJobFA = _idJob;
                    a_fichierAudio = Context.Current.AudioFileList[i];
                }
            }

            if (Context.Current.CurrentProject != null)
            {
                for (int j = 0; j < Context.Current.CurrentProject.AudioFiles.Count; j++)
                {
                    if (Context.Current.CurrentProject.AudioFiles[j].NomFA == _nomFichierAudio)
                    {
                        Context.Current.CurrentProject.AudioFiles[j].IdJobFA = _idJob;
                    }
                }
            }

            return a_fichierAudio;
        }

        /// <summary>
        /// Renvoie le nombre d'éléments dans la file d'attente vers SRAP
        /// </summary>
        public int NbQueueFile{
            // Read from SRAP on every access; no count is kept here.
            get
            {
                return SRAP.Instance.NbQueueFile;

            }
        }

        /// <summary>
        /// Indique à SRAP qu'un fichier doit être traité. 
        /// </summary>
        /// <param name="AudioFileName">Chemin d'accès complet du fichier audio</param>
        /// <param name="ProjectReference">Référence du projet correspondant</param>
        /// <param name="TranscriptionFileName">Nom du fichier de transcription correspondant (chemin d'accès)</param>
        /// <param name="ContactMailAdress">E-mail du (des) contacts à alerter dès que le traitement est terminé dans les formats suivants : nom@domaine.xx ou nom@domaine.xx#nom2@domaine2.yy pour plusieurs adresses. </param>
        /// <param name="ErrorMessage">Message d'ereur éventuel</param>
        public void QueueFile(string AudioFileName, string ProjectReference, string TranscriptionFileName, string ContactMailAdress, string description, bool Confidentiel, out string ErrorMessage)
        {
            AudioFiles FichiersAudioProjet = new AudioFiles();
            Projet ProjetVirtuel = new Projet();
            ProjetVirtuel.ReferenceP = ProjectReference;
            AudioFileController ControlleurFichiers = new AudioFileController();
            // The Projet built here carries only ReferenceP, which is all the lookup is given.
            FichiersAudioProjet = ControlleurFichiers.getAudioFilesByProject(ProjetVirtuel);

            // Les fichiers audios avec fournis tels quels s'il s'agit d'un fichier unique
            // sinon on fournit le fichier unique original afin de permetre le decoupage avec des marges dans les fichiers audios qui ont ete decoupes sur du blanc
            // on verifie que l'on a bien un fichier unique
            int nbAudiofiles = 0;
            string OriginalAudioFileName = "";
            // Only tracks other than PISTE_VIRTUELLE are counted. OriginalAudioFileName is
            // replaced on each counted track, so only the last track's result is kept, and it is
            // used only when exactly one track was counted.
            foreach (FichierAudio currentFile in FichiersAudioProjet)
            {
                if (currentFile.NumeroPiste != FichierAudio.PISTE_VIRTUELLE)
                {
                    nbAudiofiles++;
                    OriginalAudioFileName = currentFile.FichierOriginal;
                    // The original is kept only if it exists and is strictly smaller than the file
                    // being queued. Example: queued 10 MB and original 8 MB keeps it; an original
                    // of 10 MB or more clears it.
                    if (OriginalAudioFileName != null && !(OriginalAudioFileName.Equals("")) && System.IO.File.Exists(OriginalAudioFileName))
                    {
                        // on verifie que le fichier sample est plus gros que le fichier original
                        using (System.IO.Stream sampleFile = System.IO.File.OpenRead(AudioFileName))
                        using (System.IO.Stream originalFile = System.IO.File.OpenRead(OriginalAudioFileName))
                        {
                            if (originalFile.Length >= sampleFile.Length)
                            {
                                OriginalAudioFileName = "";
                            }
                        }
                    }
                    else
                    {
                        OriginalAudioFileName = "";
                    }
                }
            }
            // Example: two counted tracks send "" even if their originals exist; one counted track
            // with a kept original sends that original's path.
            if (nbAudiofiles == 1 && (!(OriginalAudioFileName.Equals("") || OriginalAudioFileName == null) && System.IO.File.Exists(OriginalAudioFileName)))
            {
                SRAP.Instance.ajouterALaFileAttente(AudioFileName, ProjectReference, TranscriptionFileName, ContactMailAdress, description, Confidentiel, out ErrorMessage, OriginalAudioFileName);
            }
            else
            {
                SRAP.Instance.ajouterALaFileAttente(AudioFileName, ProjectReference, TranscriptionFileName, ContactMailAdress, description, Confidentiel, out ErrorMessage, "");
            }
        }

        public void UnqueueFile(FichierAudio fa)
        {

            // Builds the same P/Projects/ref/FichiersAudio/NomFA path that InitQueueFiles uses
            // when it queues the file.
            string pathFile = System.IO.Path.Combine(new string[] { Context.Current.Parameters(Parameter.ApplicationParameters.ApplicationFilesPath), "Projects", fa.ReferenceProjetFA, "FichiersAudio", fa.NomFA });
            Context.Current.SRAP.supprimerDeLaFileAttente(pathFile, fa.ReferenceProjetFA);
        }

        /// <summary>
        /// Récupère l'avancement du traitement d'un projet vers SRAP.
        /// Si l'avancement est terminé, un fichier de transcription est généré.
        /// </summary>
        /// <param name="oProjet">Le projet concerné par la requête</param>
        /// <returns>Renvoie un objet AvancementEventArgs indiquant l'avancement de chaque fichier audio ainsi que l'erreur éventuelle rencontrée</returns>
        public AvancementEventArgs getAvancement(Projet oProjet)
        {
            ProjectController ProjCtrl = new ProjectController();
            // Only FusionFile is considered, so oProjet.FusionFile must be set before this call.
            FichierAudio CurrentFile = oProjet.FusionFile; //acutellement on ne peut traiter q'un seul fichier audio par projet

            //construction des paths
            
            string PathAudioFile = System.IO.Path.Combine(new string[] { Context.Current.Parameters(Parameter.ApplicationParameters.ApplicationFilesPath), "Projects", oProjet.ReferenceP, "FichiersAudio", CurrentFile.NomFA });
            // The extension is cut at the last '.', e.g. "rec.part1.wav" gives "rec.part1.xml";
            // NomFA must contain a '.' for Substring to succeed.
            string PathTranscriptionFile = System.IO.Path.Combine(new string[] { Context.Current.Parameters(Parameter.ApplicationParameters.ApplicationFilesPath), "Projects", oProjet.ReferenceP, "FichiersTranscription", CurrentFile.NomFA.Substring(0, CurrentFile.NomFA.LastIndexOf(".")) + ".xml" });
            
            // Outside EnIdentification, the fifth argument is true only when the file itself is
            // EnIdentification and the sixth is false; in EnIdentification they are false and
            // true.
            if (oProjet.AvancementP != AvancementProjet.EnIdentification)
            {

                return SRAP.Instance.donneAvancement(PathAudioFile
                    , PathTranscriptionFile
                    , CurrentFile.ReferenceProjetFA
                    , oProjet.EstSecuriseP
                    , CurrentFile.AvancementFA == AvancementFichierAudio.EnIdentification, false);
            }
            else //récupération de l'avancement identification
            {
                return SRAP.Instance.donneAvancement(PathAudioFile
                    , PathTranscriptionFile
                    , CurrentFile.ReferenceProjetFA
                    , oProjet.EstSecuriseP
                    , false, true);
            }
            

        }

        /// <summary>
        /// Envoyer la transcription corrigée à SRAP.
        /// </summary>
        /// <param name="transcriptionPath"></param>
        /// <param name="ProjectReference"></param>
        public void sendUserTranscription(string transcriptionPath, string ProjectReference)
        {
            // A missing file returns silently, and nothing is sent.
            if (!System.IO.File.Exists(transcriptionPath))
                return;

            // This operation is asynchronous
            SRAP.Instance.envoyerTranscription(transcriptionPath, ProjectReference);
        }

        /// <summary>
        /// Returns "" for a null project, when no transcription file matches, when the project has
        /// no audio files, or when any exception is raised during the search or rename.
        /// </summary>
        public string getTranscriptionPath(Projet Projet)
        {
            if (Projet != null)
            {
                //le nom de la transcription doit être la meme ou presque que le nom du fichier audio
                string dirTranscriptions = System.IO.Path.Combine(Parameters(Parameter.ApplicationParameters.ApplicationFilesPath), "Projects", Projet.ReferenceP, "FichiersTranscription");

                // With a FusionFile set, path resolution is handed to the project, which is given
                // the transcription directory and its SecurityPassword.
                if (Projet.FusionFile != null)
                {
                    return Projet.getTranscriptionPath(dirTranscriptions, Projet.SecurityPassword);
                }
                else
                {
                    string dirTranscription = dirTranscriptions + System.IO.Path.DirectorySeparatorChar;
                    try
                    {
                        // Looks for "<ref>_*.html" first and falls back to "<ref>_*.xml"; only the
                        // first file returned is used.
                        string[] files = System.IO.Directory.GetFiles(dirTranscription, Projet.ReferenceP + "_*.html");

                        if (files.Length == 0)
                        {
                            files = System.IO.Directory.GetFiles(dirTranscription, Projet.ReferenceP + "_*.xml");
                        }
                        if (files.Length != 0)
                        {
                            string newfilename = "";
                            if (Projet.AudioFiles.Count > 0)
                            {
                                FichierAudio FichierAudio = Projet.AudioFiles[0];
                                // Changes the track number of the object inside Projet.AudioFiles
                                // and then stores it, so memory and the stored record agree.
                                FichierAudio.NumeroPiste = FichierAudio.PISTE_VIRTUELLE;
                                newfilename = FichierAudio.NomFA;

                                new AudioFileController().UpdateNumeroDePiste(FichierAudio);

                                //retirer l'extension du fichier audio
                                newfilename = System.IO.Path.ChangeExtension(newfilename, ".xml");

                                string filename = System.IO.Path.Combine(dirTranscriptions, newfilename);
                                // An existing target is never overwritten; in that case the found
                                // file stays where it is.
                                if (!System.IO.File.Exists(filename))
                                {
                                    System.IO.File.Move(files[0], filename);
                                }
                                // Calls itself again after the rename to resolve the final path.
                                return getTranscriptionPath(Projet);
                            }
                        }
                    }
                    catch
                    {
                        return "";
                    }
                
                }
            }
            return "";
        }

        /// <summary>
        /// Evaluated on every read and can rename and store files through getTranscriptionPath, so
        /// it is not a cheap read.
        /// </summary>
        public string CurrentTranscriptionPath
        {
            get
            {
                return getTranscriptionPath(Context.Current.CurrentProject);
            }
        }
        /// <summary>
        /// bSuccess is set by the licence's donneJeton; a new licence lookup happens on each call
        /// through CurrentLicence.
        /// </summary>
        public string GetToken(out bool bSuccess)
        {
            return this.CurrentLicence.donneJeton(out bSuccess);
        }
        public bool isInternetConnected()
        {
            string Message;
            return isInternetConnected(out Message);
        }
        public bool isInternetConnected(out string Message)
        {
            Message = null;
            if (!_isInternetConnected.HasValue)
            {
                string Server = GetUpdateServer();
                try
                {
                    using (System.Net.WebClient client = new System.Net.WebClient())
                        client.DownloadString("http://" + (Server=="" ? Context.Current.Parameters(Parameter.ApplicationParameters.URLServerUpdate) : Server) + "/index.php");
                    // Any exception, whether network or URL format, counts as no connection and is
                    // kept as false.
                    _isInternetConnected = true;
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    _isInternetConnected = false;
                }
            }
            return _isInternetConnected.Value;

        }

        /// <summary>
        /// Lowercases the update URL, strips the scheme and keeps the text before the first '/'.
        /// Any exception, including a null parameter, yields "".
        /// </summary>
        public static string GetUpdateServer()
        {
            string Server = "";
            try
            {
                Server = Current.Parameters(Parameter.ApplicationParameters.URLServerUpdate).ToLower();
                Server = Server.Replace("http://", "").Replace("https://", "");
                if (Server.IndexOf("/") != -1)
                {
                    Server = Server.Substring(0, Server.IndexOf("/"));
                }
            }
            catch { }
            return Server;
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Calls to it are only compiled in DEBUG builds, and OnPropertyChanged does not call it.
        /// An unknown name throws only when ThrowOnInvalidPropertyName is true.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
               
            // Verify that the property name exists
            // if not it s a bug : " Internal only"
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                {
                    throw new Exception(msg);
                }
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local before the null check, so a subscriber removed between
            // the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #endregion
    }


}
