using System;

namespace SELLELIN
{
    /// <summary>
    /// Arguments des evenements avancements
    /// </summary>
	public class AvancementEventArgs : EventArgs
	{
       
		private string _avancementCategorie;
        private string _avancementMessage;
        private string _IdJob;
        private float _avancementPourcentage;
        /// <summary>
        /// FileName, TranscriptionFileName and Projet read through this element on every access, so
        /// they reflect its current state and throw if null was passed.
        /// </summary>
        private ElementFileAttente _elem;

        /// <summary>
        /// Constructeur du message
        /// </summary>
        /// <param name="categorie"></param>
        /// <param name="message"></param>
        /// <param name="pourcentage"></param>
        /// <param name="elem"></param>
        /// <param name="idJob"></param>
        public AvancementEventArgs(string categorie, string message, float pourcentage, ElementFileAttente elem , string idJob)
        {

 			// Arguments are neither checked nor clamped; null strings and any percentage value are
 			// kept exactly as given.
 			_avancementCategorie = categorie;
            _avancementMessage = message;
            _avancementPourcentage = pourcentage;
            _IdJob = idJob;
            _elem = elem;
  
        }
        #region Accesseurs
        /// <summary>
        /// Categorie
        /// </summary>
        public string Categorie
        {
            get { return _avancementCategorie; }
        }
        /// <summary>
        /// Message à afficher dans la barre de statut de la fenêtre d'information
        /// </summary>
        public string Message
        {
            get { return _avancementMessage; }
        }
        /// <summary>
        /// Nom du fichier en cours de traitement
        /// </summary>
        public string FileName
        {
            get { return _elem.FileName; }
        }

        /// <summary>
        /// Retourne le nom du fichier de transcription
        /// </summary>
        public string TranscriptionFileName
        {
            get { return _elem.TranscriptionFileName; }
        }

        /// <summary>
        /// Projet associé 
        /// </summary>
        public string Projet
        {
            get { return _elem.ProjectName; }
        }

        public string IdJob
        {
            get { return _IdJob; }
        }
        
        /// <summary>
        /// Pourcentage d'avancement (Exemple : pourcentage de l'envoi)
        /// </summary>
        public float Pourcentage
        {
            get { return _avancementPourcentage; }
        }

        /// <summary>
        /// Handlers get the element instance that the file name and project properties read from.
        /// </summary>
        public ElementFileAttente MonElem
        {
            get { return _elem; }
        }

        #endregion


    }
}
