using System;
using PridaTec;
using ZalraNex;

namespace VELMETRA_Launcher.ViewModels
{
    /// <summary>
    /// Identité du client, demandée quand aucun contact n'existe
    /// </summary>
    public class InfosClientViewModel : BaseModel
    {
        public string CodeContact { get; set; }
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public string PosteTravail { get; set; }

        public Action<bool> ResponseHandler { get; set; }

        /// <summary>
        /// Enregistre le contact, puis répond vrai
        /// </summary>
        public void Valider()
        {
            new ContactController().Insert(new Contact { CodeContact = CodeContact, Nom = Nom, Prenom = Prenom, PosteTravail = PosteTravail });
            // A null handler is skipped, and the insert still happens.
            if (ResponseHandler != null)
            {
                ResponseHandler(true);
            }
        }
    }
}
