// Stand-in du client du service de licence OACT : ce service ne peut être joint d'ici.
// Il refuse toujours : aucun jeton n'est donné, toute vérification répond « KO » avec un message.
namespace OACT_Licence
{
    public class Licence
    {
        public const string MESSAGE_REFUS = "Licence refusée : le service de licence VELMETRA ne peut être joint.";

        private readonly string _codeContact;
        private readonly string _cleLicence;

        private Licence(string codeContact, string cleLicence)
        {
            _codeContact = codeContact;
            _cleLicence = cleLicence;
        }

        public static Licence getInstance(string codeContact, string cleLicence, string urlService)
        {
            return new Licence(codeContact, cleLicence);
        }

        /// <summary>
        /// Demande un jeton ; en cas de refus, renvoie le message du service
        /// </summary>
        public string donneJeton(out bool bSuccess)
        {
            bSuccess = false;
            return MESSAGE_REFUS;
        }

        public string[] VerifiMaLicence(string jeton)
        {
            return new string[] { "KO", MESSAGE_REFUS };
        }

        public string getProtocol(string jeton)
        {
            return "";
        }

        public void setProtocol(string jeton, string protocole)
        {
        }
    }
}
