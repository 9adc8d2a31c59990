// Stand-in de la référence web VelroRen.ServiceLicence (service de licence VELMETRA, dont Settings tient l'URL) :
// ce service ne peut être joint d'ici. Il répond toujours, et refuse toujours.
namespace VelroRen.ServiceLicence
{
    public class Licence
    {
        public Licence()
        {
            Url = Properties.Settings.Default.VelroRen_ServiceLicence_Licence;
        }

        public string Url { get; set; }

        /// <summary>
        /// Le jeton n'est jamais valide : « KO » et un message
        /// </summary>
        public string isJetonOK(string jeton)
        {
            return "KO#Licence refusée : le service de licence VELMETRA ne peut être joint.";
        }
    }
}
