/*
 * Manages speakers (Locuteur) through a Locuteur_Access object, checking names before inserts and
 * updates. CopyLocuteurs copies stored speakers between projects through the access layer, then
 * inserts one SRAP speaker for each distinct speaker found in the source project's transcription.
 * The string overload of getLocuteursByProject reads that transcription. It loads the project and
 * its audio files, gets the path from Context.getTranscriptionPath, converts the file with
 * XMLConverter and parses it with XMLParser. It then collects the speakers of every Turn, keyed by
 * CodeSrap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PridaTec;
using PrilaDor;
using OACTHtmlEditor;

namespace ZalraNex
{
    public class LocuteurController
    {
        private Locuteur_Access _dataManager;

        public LocuteurController()
        {
            this._dataManager = new Locuteur_Access();
        }

        /// <summary>
        /// Loads the stored speakers of a project; this overload does not read the transcription.
        /// </summary>
        public List<Locuteur> getLocuteursByProject(Projet Project)
        {
            return _dataManager.SelectByProject(Project);
        }

        public void Insert(Locuteur LocuteurToSave)
        {
            this.Preconditions(LocuteurToSave);
            this._dataManager.Insert(LocuteurToSave);
        }

        /// <summary>
        /// Each transcription Speaker becomes a Locuteur flagged EstLocuteurSrap and EstDansXML,
        /// with zero interventions and CodeSrap in both NomAffecteSrap and NomOriginelSrap. These
        /// inserts bypass Preconditions, so names taken from the transcription are not checked.
        /// </summary>
        public void CopyLocuteurs(string RefOriginalProject, string RefFinalProject)
        {
            this._dataManager.CopyLocuteurs(RefOriginalProject, RefFinalProject);
            Locuteur oLocuteur;
            foreach (Speaker oConverterSpeaker in getLocuteursByProject(RefOriginalProject))
            {
                oLocuteur = new Locuteur();
                oLocuteur.EstLocuteurSrap = true;
                oLocuteur.NomL = oConverterSpeaker.Nom;
                oLocuteur.PrenomL = oConverterSpeaker.Prenom;
                oLocuteur.FonctionL = oConverterSpeaker.Fonction;
                oLocuteur.CiviliteL = PridaTec.Locuteur.Convert.ToCivilite(oConverterSpeaker.Civilite);
                oLocuteur.NomAffecteSrap = oConverterSpeaker.CodeSrap;
                oLocuteur.NomOriginelSrap= oConverterSpeaker.CodeSrap;
                oLocuteur.NombreIntervention = 0;
                oLocuteur.ReferenceProjetL = RefFinalProject;
                oLocuteur.EstDansXML = true;
                this._dataManager.Insert(oLocuteur);
            }
        }


        /// <summary>
        /// The project reference must resolve to a project, because its AudioFiles is assigned.
        /// Resolving the transcription path can rename files on disk.
        /// </summary>
        public List<Speaker> getLocuteursByProject(string ProjectRef)
        {
            ProjectController ProjCtrl = new ProjectController();
            Projet Project = ProjCtrl.getProjectFromRef(ProjectRef);

            // Audio files are loaded before the path lookup because getTranscriptionPath reads
            // Projet.AudioFiles when there is no FusionFile.
            Project.AudioFiles = new AudioFileController().getAudioFilesByProject(Project);

            
            XMLConverter convert = new XMLConverter();
            convert.readXML(Context.Current.getTranscriptionPath(Project));
            

            XMLParser xml = new XMLParser();
            string xmlString = convert.getChaineXML();

            Dictionary<string, Speaker> SpeakerList = new Dictionary<string, Speaker>();
            // A null or empty XML string gives an empty list rather than an error.
            if (xmlString != null && xmlString != "")
            {
                xml.LoadTreeNodeFromXML(xmlString);
                if (xml != null && xml.getEpisode() != null)
                {
                    System.Collections.ArrayList allSection = xml.getEpisode().getEverySections();
                    if (allSection != null && allSection.Count > 0)
                    {
                        foreach (var sect in allSection)
                        {
                            System.Collections.ArrayList listTurn = ((Section)sect).getEveryTurns();
                            if (listTurn != null && listTurn.Count > 0)
                            {
                                foreach (Turn t in listTurn)
                                {
                                    //Attention : CodeSrap = premier identifiant = non modifiable

                                    if (!SpeakerList.ContainsKey(t.mySpeaker.CodeSrap))
                                    {
                                        SpeakerList.Add(t.mySpeaker.CodeSrap, t.mySpeaker);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return SpeakerList.Values.ToList();
        }

        public void Update(Locuteur LocuteurToSave, string NomLocuteur, string PrenomLocuteur)
        {
            this.Preconditions(LocuteurToSave);
            this._dataManager.Update(LocuteurToSave, NomLocuteur, PrenomLocuteur);
        }

        /// <summary>
        /// The record is matched by name, first name and project reference rather than by an id,
        /// and no precondition check runs here.
        /// </summary>
        public void UpdateNbIntervention(Locuteur LocuteurToSave)
        {
            this._dataManager.UpdateNbIntervention(LocuteurToSave.NombreIntervention, LocuteurToSave.NomL, LocuteurToSave.PrenomL, LocuteurToSave.ReferenceProjetL);
        }

        public void DeleteByProject(Projet Project)
        {
            if (Project != null)
            {
                this._dataManager.DeleteByProject(Project.ReferenceP);
            }
        }

        public void Delete(Locuteur LocuteurToDelete)
        {
            if (LocuteurToDelete != null)
            {
                // Deletes by project reference, name and first name; a null speaker does nothing.
                this._dataManager.Delete(LocuteurToDelete.ReferenceProjetL, LocuteurToDelete.NomL, LocuteurToDelete.PrenomL);
            }
        }

        private void Preconditions(Locuteur LocuteurToSave)
        {
            // The exact, case-sensitive name "Nouveau" is rejected before the emptiness check.
            // Names that are only whitespace count as empty.
            if (LocuteurToSave.NomL == "Nouveau")
            {
                throw new Exception("\"Nouveau\" est un nom réservé au système");
            }
            if (LocuteurToSave.NomL.Trim() == "" || LocuteurToSave.PrenomL.Trim() == "")
            {
                throw new Exception("Les nom et prénom du locuteur sont obligatoires");
            }
        }

    }
}
