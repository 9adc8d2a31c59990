// Stand-in de SELLELIN.WS_FTP, la référence au service web SRAP (reconnaissance de la parole distante),
// qui ne peut être joint d'ici. IFtpService porte les appels que font FTP et SRAP ; FtpService y répond
// avec le serveur FTP que nomme ftpconfig.xml, garde les travaux, et, quand un travail est fini, écrit
// dans le dossier de ce serveur la transcription du fichier (forme de shared/transcription.md).
// Il ne reconnaît pas la parole : la transcription a un locuteur et un tour sur toute la durée, sans texte.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using IxneVio;
using NAudio.Wave;

namespace SELLELIN.WS_FTP
{
    public interface IFtpService
    {
        string donneMesIdentifiantsFTP(string jeton);
        string isFTPServerValide(string hote);
        string donneIDJob(string jeton, string projet, string fichier);
        string lanceDecodage(string jeton, string projet, string fichier, string adresseMail, string description);
        string donneAvancement(string jeton, string idJob);
        string envoyerInfoAudio(string jeton, string projet, string fichier, string info);
        string transcriptionTransferee(string jeton, string projet, string cheminDistant);
    }

    public class FtpService : IFtpService
    {
        private class Travail
        {
            internal string Projet;
            internal string Fichier;
            internal int Avancement;
        }

        // Les travaux sont tenus par le service, non par ses clients
        private static readonly Dictionary<string, Travail> _travaux = new Dictionary<string, Travail>();

        private static string Config(string cle)
        {
            return Utils.getValueFromFtpConfigFile(cle);
        }

        private static string Hote
        {
            get
            {
                string port = Config("Port");
                return Config("Hote") + (port == null ? "" : ":" + port);
            }
        }

        public string donneMesIdentifiantsFTP(string jeton)
        {
            if (string.IsNullOrEmpty(jeton))
                return "KO#Jeton absent";
            return "OK#" + Hote + "#" + Config("Utilisateur") + "#" + Config("MotDePasse");
        }

        public string isFTPServerValide(string hote)
        {
            return hote == Hote ? "OK#" + hote : "KO#Serveur inconnu";
        }

        public string donneIDJob(string jeton, string projet, string fichier)
        {
            lock (_travaux)
            {
                string id = _travaux.Where(t => t.Value.Projet == projet && t.Value.Fichier == fichier).Select(t => t.Key).FirstOrDefault();
                return id == null ? "KO#" : "OK#" + id;
            }
        }

        public string lanceDecodage(string jeton, string projet, string fichier, string adresseMail, string description)
        {
            if (!File.Exists(Path.Combine(Config("Dossier"), projet, fichier)))
                return "KO#Fichier absent du serveur FTP : " + fichier;
            string id = Guid.NewGuid().ToString("N");
            lock (_travaux)
                _travaux[id] = new Travail { Projet = projet, Fichier = fichier };
            return "OK#" + id;
        }

        /// <summary>
        /// "OK#pourcentage#1#transcription distante" quand le travail est fini, "OK#pourcentage#0#" avant
        /// </summary>
        public string donneAvancement(string jeton, string idJob)
        {
            Travail travail;
            lock (_travaux)
            {
                if (!_travaux.TryGetValue(idJob, out travail))
                    return "KO#Travail inconnu";
                travail.Avancement = Math.Min(100, travail.Avancement + 50);
            }
            if (travail.Avancement < 100)
                return "OK#" + travail.Avancement + "#0#";
            string transcription = Path.ChangeExtension(travail.Fichier, ".xml");
            EcrireTranscription(Path.Combine(Config("Dossier"), travail.Projet, travail.Fichier), Path.Combine(Config("Dossier"), travail.Projet, transcription));
            return "OK#100#1#/" + travail.Projet + "/" + transcription;
        }

        private static void EcrireTranscription(string audio, string transcription)
        {
            double duree = 0;
            try
            {
                using (WaveFileReader lecteur = new WaveFileReader(audio))
                    duree = lecteur.TotalTime.TotalSeconds;
            }
            catch { }
            string fin = duree.ToString(System.Globalization.CultureInfo.InvariantCulture);
            XmlWriterSettings reglages = new XmlWriterSettings { Indent = true, Encoding = new System.Text.UTF8Encoding(false) };
            using (XmlWriter xml = XmlWriter.Create(transcription, reglages))
            {
                xml.WriteStartElement("Trans");
                xml.WriteAttributeString("audio_filename", Path.GetFileName(audio));
                xml.WriteStartElement("Speakers");
                xml.WriteStartElement("Speaker");
                xml.WriteAttributeString("id", "S1");
                xml.WriteEndElement();
                xml.WriteEndElement();
                xml.WriteStartElement("Episode");
                xml.WriteStartElement("Section");
                xml.WriteAttributeString("startTime", "0");
                xml.WriteAttributeString("endTime", fin);
                xml.WriteStartElement("Turn");
                xml.WriteAttributeString("speaker", "S1");
                xml.WriteAttributeString("startTime", "0");
                xml.WriteAttributeString("endTime", fin);
                xml.WriteStartElement("Sync");
                xml.WriteAttributeString("time", "0");
                xml.WriteEndElement();
                xml.WriteEndDocument();
            }
        }

        public string envoyerInfoAudio(string jeton, string projet, string fichier, string info)
        {
            return "OK#";
        }

        public string transcriptionTransferee(string jeton, string projet, string cheminDistant)
        {
            return File.Exists(Path.Combine(Config("Dossier"), projet, Path.GetFileName(cheminDistant))) ? "OK#" : "KO#Transcription absente";
        }
    }
}
