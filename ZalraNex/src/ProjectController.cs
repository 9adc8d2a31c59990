/*
 * Manages project records and their folders on disk through a data-access object that each
 * controller instance creates for itself. Save checks a project with Preconditions and then
 * inserts it, or updates it when forced or when a freshly loaded copy differs. Delete either
 * defers removal by marking the project ASupprimer and force-saving it, or removes it at once:
 * LocuteurController and AudioFileController records first, then the database row, then the
 * project directory. DeleteOldProjects runs the immediate path on projects marked ASupprimer.
 * ExportProject zips the merged audio, optionally converted to MP3, together with the
 * transcription file.
 */
using IxneVio;
using PrilaDor;
using PridaTec;
using static PridaTec.Parameter;
using System;
using System.Collections.Generic;
using System.IO;
using SyreNor;

namespace ZalraNex
{
    public class ProjectController
    {
        /// <summary>
        /// Created in the constructor and used for every database call of this instance;
        /// HasBeenChanged and ArchiverProjet build separate controllers, each with its own copy.
        /// </summary>
        private Projet_Access _dataManager;
        public ProjectController()
        {
            _dataManager = new Projet_Access();
        }


        #region Publics events

        public List<Projet> getActiveProjects()
        {
            return _dataManager.SelectActives();
        }

        /// <summary>
        /// Returns a project only when SelectProject yields exactly one row; zero matches and
        /// several matches both give null, so a caller cannot tell a missing reference from a
        /// duplicated one.
        /// </summary>
        public Projet getProjectFromRef(string refProjet)
        {
            List<Projet> listProjects = _dataManager.SelectProject(refProjet);
            if (listProjects.Count == 1)
                return listProjects[0];
            else
                return null;
        }

        /// <summary>
        /// Returns true at the first differing field, or when no stored copy is found for the
        /// reference. DernierePositionLecture is compared through ToString, so two values with the
        /// same text count as equal. AvancementP is not among the compared fields, so changing only
        /// the state is not detected here.
        /// </summary>
        private bool HasBeenChanged(Projet ProjectToSave)
        {
            Projet ProjectFromReference = new ProjectController().getProjectFromRef(ProjectToSave.ReferenceP);
            if (ProjectFromReference == null || ProjectFromReference.DernierePositionLecture.ToString() != ProjectToSave.DernierePositionLecture.ToString())
                return true;
            else if (ProjectFromReference.DescriptionP != ProjectToSave.DescriptionP)
                return true;
            else if (ProjectFromReference.DureeAvantArchivageP != ProjectToSave.DureeAvantArchivageP)
                return true;
            else if (ProjectFromReference.EstModeleP != ProjectToSave.EstModeleP)
                return true;
            else if (ProjectFromReference.EstSecuriseP != ProjectToSave.EstSecuriseP)
                return true;
            else if (ProjectFromReference.MailAlertePrincipalP != ProjectToSave.MailAlertePrincipalP)
                return true;
            else if (ProjectFromReference.MailAlerteSecondaireP != ProjectToSave.MailAlerteSecondaireP)
                return true;
            else if (ProjectFromReference.OptionMailAlerteP != ProjectToSave.OptionMailAlerteP)
                return true;
            else if (ProjectFromReference.ProjetValide != ProjectToSave.ProjetValide)
                return true;
            else if (ProjectFromReference.TitreP != ProjectToSave.TitreP)
                return true;
            return false;
        }
        /// <summary>
        /// Returns Insert's result for an insert, the existing ReferenceP for an update, and null
        /// when nothing is written. For example, Save(p, false) with p identical to its stored copy
        /// returns null without calling Preconditions. Validation failures from Preconditions
        /// propagate to the caller as exceptions.
        /// </summary>
        public string Save(Projet ProjectToSave, bool ActionInsert, bool Forced = false)
        {
            if (ProjectToSave != null && (Forced || ActionInsert || HasBeenChanged(ProjectToSave)))
            {
                Preconditions(ProjectToSave);
                if (ActionInsert)
                {
                    return _dataManager.Insert(ProjectToSave);
                }
                else
                {
                    _dataManager.Update(ProjectToSave);
                    return ProjectToSave.ReferenceP;
                }
            }
            return null;
        }

        public void UpdateWithReferenceAvancement(Projet ProjectToUpdate)
        {
            // Sends the state as its enum name text together with the reference, bypassing
            // Preconditions and change detection.
            _dataManager.UpdateWithReferenceAvancement(ProjectToUpdate.AvancementP.ToString(), ProjectToUpdate.ReferenceP);
        }

        public void Delete(Projet ProjectToDelete, bool bRemovalDeferred = true)
        {
            if (ProjectToDelete != null)
            {
                if (bRemovalDeferred)
                {
                    // Forced is required because HasBeenChanged ignores AvancementP, so a change
                    // in state alone would otherwise be skipped. Preconditions still runs: the
                    // title uniqueness check is skipped for ASupprimer, but an empty title still
                    // throws.
                    ProjectToDelete.AvancementP = AvancementProjet.ASupprimer;
                    Save(ProjectToDelete, false, true);
                }
                else
                {
                    // Relations go first, then the row, then the files. DeleteFiles swallows its
                    // own errors, so files left behind never undo the database deletion.
                    DeleteRelations(ProjectToDelete);
                    _dataManager.Delete(ProjectToDelete.ReferenceP);
                    DeleteFiles(ProjectToDelete, false);
                }
            }
        }

        /// <summary>
        /// LocuteurController rows are removed before audio file rows, each through its own
        /// controller.
        /// </summary>
        public void DeleteRelations(Projet ProjectToDelete)
        {
            // Deleting locutors
            new LocuteurController().DeleteByProject(ProjectToDelete);

            // Deleting audio files
            AudioFileController AudioController = new AudioFileController();
            AudioController.DeleteByProject(ProjectToDelete);
        }

        /// <summary>
        /// Works on ApplicationFilesPath/Projects/&lt;ReferenceP&gt; and does nothing when that
        /// directory is absent.
        /// </summary>
        public void DeleteFiles(Projet ProjectToDelete, bool OnlyAudioAndTranscription)
        {
            string ProjectDirectory = Path.Combine(Context.Current.Parameters(ApplicationParameters.ApplicationFilesPath), "Projects", ProjectToDelete.ReferenceP);
            if (Directory.Exists(ProjectDirectory))
            {
                // Any failure ends the cleanup silently at that point. In particular, a missing
                // FichiersAudio or FichiersTranscription subfolder makes GetFiles throw, so the
                // later deletions are skipped.
                try
                {
                    // The shared AudioPlayer instance is disposed before anything is deleted,
                    // whichever project it was playing.
                    AudioPlayer.getInstance().Dispose();
                    // In this mode only the files directly inside the two subfolders are removed;
                    // the folders themselves and any nested folders remain.
                    if (OnlyAudioAndTranscription)
                    {
                        DirectoryInfo DirWav = new DirectoryInfo(Path.Combine(ProjectDirectory, "FichiersAudio"));
                        foreach (FileInfo file in DirWav.GetFiles())
                        {
                            File.Delete(file.FullName);
                        }

                        DirectoryInfo DirTr = new DirectoryInfo(Path.Combine(ProjectDirectory, "FichiersTranscription"));
                        foreach (FileInfo file in DirTr.GetFiles())
                        {
                            File.Delete(file.FullName);
                        }
                    }
                    else
                    {
                        Directory.Delete(ProjectDirectory, true);
                    }
                }
                catch { }
            }
        }

        public int GetNbProjectByState(AvancementProjet State)
        {
            // DateTime.MaxValue is passed as the date bound, so only the state narrows the
            // selection.
            return _dataManager.SelectByDateMaxAndState(DateTime.MaxValue, State).Count;
        }

        /// <summary>
        /// Without bForced the date bound is one month before now; with it, the bound is
        /// DateTime.MaxValue. The returned count is the number selected. An exception thrown by
        /// Delete stops the loop and propagates, so the count is returned only when every project
        /// was processed.
        /// </summary>
        public int DeleteOldProjects(bool bForced = false)
        {
            List<Projet> projects;
            if (bForced)
            {
                projects = _dataManager.SelectByDateMaxAndState(DateTime.MaxValue, AvancementProjet.ASupprimer);
            }
            else
            {
                projects = _dataManager.SelectByDateMaxAndState(DateTime.Now.AddMonths(-1), AvancementProjet.ASupprimer);
            }
            int nbProjects = projects.Count;
            foreach (Projet p in projects)
            {
                Delete(p, false);
            }
            return nbProjects;
        }

        /// <summary>
        /// Runs last in the background worker, after old projects are deleted. Its only effect is
        /// to clear the cached project list.
        /// </summary>
        internal void ArchiveProjects()
        {
            // Forcing context data reloading
            Context.Current.ProjectList = null;
        }
        /// <summary>
        /// Loads the audio files onto the project, writes a zip to ApplicationFilesPath/Archive
        /// named from reference, "_" and title through FilenameConvert, then deletes the project
        /// immediately whatever ExportProject returns.
        /// </summary>
        private void ArchiverProjet(Projet ProjectToArchive)
        {
            if (ProjectToArchive == null)
                return;

            ProjectToArchive.AudioFiles = new AudioFileController().getAudioFilesByProject(ProjectToArchive);

            string strExport = Utils.getValueFromDbConfigFile("ExportMP3");
            // A missing ExportMP3 setting or "true" in any letter case enables conversion; any
            // other value disables it.
            bool bConvertMP3 = strExport == null || strExport.ToLower() == "true";
            ExportProject(ProjectToArchive, Path.Combine(Context.Current.Parameters(ApplicationParameters.ApplicationFilesPath), "Archive", Utils.FilenameConvert(ProjectToArchive.ReferenceP + "_" + ProjectToArchive.TitreP + ".zip")), bConvertMP3);
            new ProjectController().Delete(ProjectToArchive, false);
        }
        /// <summary>
        /// Turns the exception from Preconditions into false, and treats a null project as invalid.
        /// </summary>
        public bool IsProjectValide(Projet ProjectToValidate)
        {
            try
            {
                if (ProjectToValidate != null)
                {
                    Preconditions(ProjectToValidate);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Throws with a user-facing message when a rule fails, and accepts a null project
        /// silently. Rules: the title must contain a non-space character and must not be the
        /// reserved "pas de modèle" text (trimmed, any case); the title must be unique unless the
        /// project is ASupprimer; when mail alerts are on, the primary address is required and both
        /// addresses must pass CheckMailAddress, the secondary one only if present.
        /// </summary>
        private void Preconditions(Projet ProjectToValidate)
        {
            if (ProjectToValidate != null)
            {
                // Value validation
                if (ProjectToValidate.TitreP == null || ProjectToValidate.TitreP == "" || ProjectToValidate.TitreP.Trim() == String.Empty)
                {
                    throw new Exception("Zone de saisie obligatoire");
                }

                if (ProjectToValidate.TitreP != null && ProjectToValidate.TitreP.Trim().ToLower() == "pas de modèle")
                {
                    throw new Exception("Ce titre de projet est déjà utilisé par le système ; veuillez saisir un autre titre");
                }

                if (ProjectToValidate.AvancementP != AvancementProjet.ASupprimer)
                {
                    // Reads Context.Current.ProjectList, so the uniqueness check depends on that
                    // cached list.
                    foreach (Projet p in Context.Current.ProjectList)
                    {
                        // Projects with the same reference are skipped so a project never clashes
                        // with itself. Only trailing spaces of the new title are trimmed and the
                        // comparison is case-sensitive: "Essai " clashes with an existing "Essai",
                        // but "essai" does not.
                        if (ProjectToValidate.ReferenceP != p.ReferenceP && ProjectToValidate.TitreP.TrimEnd(' ').CompareTo(p.TitreP) == 0)
                        {
                            throw new Exception("Titre de projet déjà existant. Saisissez un autre titre");
                        }
                    }
                }
                if (ProjectToValidate.OptionMailAlerteP)
                {
                    if (ProjectToValidate.MailAlertePrincipalP == null || ProjectToValidate.MailAlertePrincipalP.Trim() == "")
                    {
                        throw new Exception("Zone de saisie obligatoire");
                    }
                    if (!Utils.CheckMailAddress(ProjectToValidate.MailAlertePrincipalP) || (!string.IsNullOrEmpty(ProjectToValidate.MailAlerteSecondaireP) && !Utils.CheckMailAddress(ProjectToValidate.MailAlerteSecondaireP)))
                    {
                        throw new Exception("Veuillez respecter le format suivant « xxx@xxx.xx ».");
                    }
                }
            }
        }

        public bool ExportProject(Projet ProjectToExport, string ExportFilename, bool b_ConvertMP3)
        {
            // Source audiofile name
            string ProjectDirectory = Path.Combine(Context.Current.Parameters(ApplicationParameters.ApplicationFilesPath), "Projects", ProjectToExport.ReferenceP);
            // The audio source is the project's merged file (FusionFile.NomFA); the MP3 path is
            // the same path with its extension changed to .mp3.
            string SourceAudioFile = Path.Combine(ProjectDirectory, "FichiersAudio", ProjectToExport.FusionFile.NomFA);
            string Mp3File = Path.ChangeExtension(SourceAudioFile, ".mp3");
            // An existing MP3 is used even when b_ConvertMP3 is false; without one, the flag
            // chooses between converting and zipping the original audio.
            if (!File.Exists(Mp3File))
            {
                if (b_ConvertMP3)
                {
                    Utils.ConvertAudioFile(SourceAudioFile, Mp3File, Utils.AudiofileTypes.mp3);
                }
                else
                {
                    Mp3File = SourceAudioFile;
                }
            }

            // Source transcription file name
            string SourceTranscriptionFile = ProjectToExport.getTranscriptionPath(Path.Combine(Context.Current.Parameters(ApplicationParameters.ApplicationFilesPath), "Projects", ProjectToExport.ReferenceP, "FichiersTranscription"));
            // An .xml transcription makes the method return false without zipping, after any MP3
            // conversion has already taken place.
            if (SourceTranscriptionFile.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            else
            {
                // Path.Combine returns the transcription path unchanged if getTranscriptionPath
                // gave an absolute path, and joins it to the folder otherwise.
                SourceTranscriptionFile = Path.Combine(ProjectDirectory, "FichiersTranscription", SourceTranscriptionFile);
                IxneVio.Utils.ZipFiles(ExportFilename, new string[] { Mp3File, SourceTranscriptionFile });
                return true;
            }
        }

        #endregion
    }
}
