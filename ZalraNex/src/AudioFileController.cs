/*
 * Forwards reads, inserts, field updates and deletes of audio file records to a
 * FichierAudio_Access object that each controller creates for itself. Update and delete calls pick
 * the record by the file's NomFA. InitQueueFiles re-submits pending work: if Context reports a
 * connection, it takes the files from SelectCurrentRunningFiles and resolves each file's project.
 * It then builds the audio and transcription paths under the application files path and passes
 * each audio file found on disk to Context.Current.QueueFile, tracing any error message.
 */
using System;
using PridaTec;
using PrilaDor;

namespace ZalraNex
{
    public class AudioFileController
    {
        /// <summary>
        /// Created in the constructor and used by every method; each controller instance has its
        /// own access object, and none is shared between instances.
        /// </summary>
        private FichierAudio_Access _dataManager;

        public AudioFileController()
        {
            this._dataManager = new FichierAudio_Access();
        }

        public AudioFiles getAudioFiles()
        {
            return this._dataManager.SelectAll();
        }
        public AudioFiles getAudioFilesByProject(Projet Project)
        {
            return _dataManager.SelectByProject(Project);
        }
        public AudioFiles SelectCurrentRunningFiles()
        {
            return _dataManager.SelectCurrentRunningFiles();
        }
        /// <summary>
        /// Arguments are passed by position, so their order must match the access method's
        /// signature; AvancementFA is an enum and is sent as its name text through ToString().
        /// </summary>
        public void Insert(FichierAudio AudioFile)
        {
            _dataManager.InsertFichierAudio(AudioFile.ReferenceFA, AudioFile.NomFA, AudioFile.AvancementFA.ToString(), AudioFile.IdJobFA, AudioFile.NiveauVolumeFA, AudioFile.TraitementAnnule, AudioFile.TraitementEnErreur, AudioFile.NumeroPiste, AudioFile.InclureBondeSon, AudioFile.ReferenceProjetFA, AudioFile.FichierOriginal);
        }

        /// <summary>
        /// Only NiveauVolumeFA and NomFA are read from the object; the record is found by NomFA, so
        /// changing NomFA on the object first makes the call target a different record.
        /// </summary>
        public void UpdateVolumeLevel(FichierAudio AudioFileToUpdate)
        {
            _dataManager.updateNiveauVolume(AudioFileToUpdate.NiveauVolumeFA, AudioFileToUpdate.NomFA);
        }

        public void UpdateProgress(FichierAudio AudioFileToUpdate)
        {
            _dataManager.UpdateProgress(AudioFileToUpdate.AvancementFA.ToString(), AudioFileToUpdate.NomFA);
        }
        /// <summary>
        /// The error value comes from the argument, not from the object; only NomFA is read from
        /// AudioFileToUpdate to find the record.
        /// </summary>
        public void UpdateTraitementEnErreur(FichierAudio AudioFileToUpdate, int TraitementEnErreur)
        {
            _dataManager.UpdateTraitementEnErreur(TraitementEnErreur, AudioFileToUpdate.NomFA);
        }
        public void UpdateIdJob(FichierAudio AudioFileToUpdate)
        {
            _dataManager.UpdateIdJob(AudioFileToUpdate.IdJobFA, AudioFileToUpdate.NomFA);
        }
        public void UpdateNumeroDePiste(FichierAudio AudioFileToUpdate)
        {
            _dataManager.updateNumeroDePiste(AudioFileToUpdate.NumeroPiste, AudioFileToUpdate.NomFA);
        }
        /// <summary>
        /// Writes InclureBondeSon and TraitementAnnule together in one call, so both current values
        /// on the object are written even if only one changed.
        /// </summary>
        public void UpdateInclureBondeSon(FichierAudio AudioFileToUpdate)
        {
            _dataManager.UpdateInclureBondeSon(AudioFileToUpdate.InclureBondeSon, AudioFileToUpdate.TraitementAnnule, AudioFileToUpdate.NomFA);
        }
        /// <summary>
        /// A null file is ignored; otherwise this delegates to the name-based overload, so both
        /// overloads delete in the same way.
        /// </summary>
        public void Delete(FichierAudio AudioFileToDelete)
        {
            if (AudioFileToDelete != null)
            {
                this.Delete(AudioFileToDelete.NomFA);            
            }

        }
        public void Delete(string AudioFileName)
        {
            _dataManager.Delete(AudioFileName);
        }
        /// <summary>
        /// Deletes by the project's ReferenceP; a null project does nothing.
        /// </summary>
        public void DeleteByProject(Projet ProjectToDelete)
        {
            if (ProjectToDelete != null)
            {
                        _dataManager.DeleteRef(ProjectToDelete.ReferenceP);                        
            }
        }

        /// <summary>
        /// If Context reports no connection, nothing is queued and no error is traced; the
        /// connection result is cached in Context, so a later call in the same session gets the
        /// same answer.
        /// </summary>
        internal void InitQueueFiles()
        {
            if (Context.Current.isInternetConnected())
            {
                ProjectController ProjCtrl = new ProjectController();
                Projet ProjInQueue;

                //récupérer la liste des fichiers audios en cours
                AudioFiles AudioFilesInQueue = new AudioFileController().SelectCurrentRunningFiles();

                string PathAudioFile;
                string PathTranscriptionFile;
                string MailDestinataire;
                string ErrorMessage;

                foreach (FichierAudio CurrentAudioFile in AudioFilesInQueue)
                {
                    ProjInQueue = ProjCtrl.getProjectFromRef(CurrentAudioFile.ReferenceProjetFA);
                    // Skips files whose project reference resolves to no project and files whose
                    // project has already reached FiabilisationTerminee.
                    if (ProjInQueue != null && ProjInQueue.AvancementP != AvancementProjet.FiabilisationTerminee)
                    {
                        // Example: with files path P, project reference R and NomFA "a.wav", the
                        // audio path is P/Projects/R/FichiersAudio/a.wav and the transcription
                        // path becomes P/Projects/R/FichiersTranscription/a.xml after the
                        // extension change.
                        string PathProject=System.IO.Path.Combine(Context.Current.Parameters(Parameter.ApplicationParameters.ApplicationFilesPath), "Projects", ProjInQueue.ReferenceP);
                        PathAudioFile = System.IO.Path.Combine(PathProject, "FichiersAudio", CurrentAudioFile.NomFA);
                        PathTranscriptionFile = System.IO.Path.Combine(PathProject, "FichiersTranscription", CurrentAudioFile.NomFA);
                        //retirer l'extension du fichier audio
                        PathTranscriptionFile = System.IO.Path.ChangeExtension(PathTranscriptionFile, ".xml");

                        MailDestinataire = ProjInQueue.MailAlertePrincipalP;
                        // The secondary address is added after a '#' only when a primary address
                        // exists, which gives the "a#b" form that QueueFile documents; with no
                        // primary, the secondary is dropped.
                        if (MailDestinataire.Length > 0)
                        {
                            MailDestinataire = MailDestinataire + "#" + ProjInQueue.MailAlerteSecondaireP;
                        }

                        // Audio files missing from disk are skipped without a trace entry.
                        if (System.IO.File.Exists(PathAudioFile))
                        {
                            Context.Current.QueueFile(PathAudioFile, ProjInQueue.ReferenceP, PathTranscriptionFile, MailDestinataire, ProjInQueue.TitreP, ProjInQueue.EstSecuriseP, out ErrorMessage);
                            // An error for one file is traced with the file name and does not stop
                            // the loop over the remaining files.
                            if (!string.IsNullOrEmpty(ErrorMessage))
                                IxneVio.Utils.Trace("InitQueueFiles", CurrentAudioFile.NomFA + " : " + ErrorMessage);
                        }
                    }
                }
            }
        }

        
    }
}
