using System;
using System.Windows;
using PridaTec;

namespace VELMETRA_Launcher.ViewModels
{
    /// <summary>
    /// Boîte de dialogue : un titre, un message et les boutons Ok, Oui et Non
    /// </summary>
    public class BoiteDialogueViewModel : BaseModel
    {
        private string _titreMessage;
        private string _message;
        /// <summary>
        /// The three Visibility fields start at Visibility.Visible, so every button shows until it
        /// is set.
        /// </summary>
        private Visibility _okVisibility;
        private Visibility _ouiVisibility;
        private Visibility _nonVisibility;

        /// <summary>
        /// Each setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public string TitreMessage
        {
            get { return _titreMessage; }
            set { _titreMessage = value; OnPropertyChanged("TitreMessage"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        public Visibility OkVisibility
        {
            get { return _okVisibility; }
            set { _okVisibility = value; OnPropertyChanged("OkVisibility"); }
        }

        public Visibility OuiVisibility
        {
            get { return _ouiVisibility; }
            set { _ouiVisibility = value; OnPropertyChanged("OuiVisibility"); }
        }

        public Visibility NonVisibility
        {
            get { return _nonVisibility; }
            set { _nonVisibility = value; OnPropertyChanged("NonVisibility"); }
        }

        /// <summary>
        /// Réponse de l'utilisateur : vrai pour Ok et Oui, faux pour Non
        /// </summary>
        public Action<bool> ResponseHandlerFermerBoiteDialogue { get; set; }
    }
}
