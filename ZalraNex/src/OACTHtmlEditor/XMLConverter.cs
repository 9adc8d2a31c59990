using System.IO;
using System.Xml;

namespace OACTHtmlEditor
{
    /// <summary>
    /// Lecture d'une transcription XML de SRAP
    /// </summary>
    public class XMLConverter
    {
        private string _chaineXML = "";

        /// <summary>
        /// Lit la transcription ; un fichier absent ou qui n'est pas du XML donne une chaîne vide
        /// </summary>
        public void readXML(string chemin)
        {
            // Reset first, so a failed read leaves "" rather than the previous transcription.
            _chaineXML = "";
            try
            {
                XmlDocument document = new XmlDocument();
                // No external resources, such as DTDs or entities, are fetched while loading.
                document.XmlResolver = null;
                document.Load(chemin);
                _chaineXML = document.OuterXml;
            }
            catch
            {
            }
        }

        public string getChaineXML()
        {
            return _chaineXML;
        }
    }
}
