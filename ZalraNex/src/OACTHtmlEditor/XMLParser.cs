/*
 * Parses a transcription XML string into a tree. Speakers under /Trans/Speakers are read first
 * into a dictionary keyed by id. Then each Section of /Trans/Episode becomes a Section holding one
 * Turn per Turn element, each pointing at a shared Speaker. Call LoadTreeNodeFromXML before
 * getEpisode, which returns null until then or when there is no Episode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace OACTHtmlEditor
{
    /// <summary>
    /// Arbre d'une transcription (forme Transcriber) : Episode, Section, Turn, Speaker
    /// </summary>
    public class XMLParser
    {
        private Episode _episode;

        public void LoadTreeNodeFromXML(string chaineXML)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, external resources such as DTDs are not fetched while loading.
            document.XmlResolver = null;
            document.LoadXml(chaineXML);

            Dictionary<string, Speaker> locuteurs = new Dictionary<string, Speaker>();
            foreach (XmlElement noeud in document.SelectNodes("/Trans/Speakers/Speaker"))
            {
                Speaker locuteur = new Speaker();
                locuteur.CodeSrap = noeud.GetAttribute("id");
                locuteur.Nom = noeud.GetAttribute("nom");
                locuteur.Prenom = noeud.GetAttribute("prenom");
                locuteur.Fonction = noeud.GetAttribute("fonction");
                locuteur.Civilite = noeud.GetAttribute("civilite");
                // If an id is repeated, the last declaration is kept.
                locuteurs[locuteur.CodeSrap] = locuteur;
            }

            XmlNode noeudEpisode = document.SelectSingleNode("/Trans/Episode");
            // A document without an Episode leaves the episode null, discarding the result of any
            // earlier parse.
            _episode = noeudEpisode == null ? null : new Episode();
            if (_episode == null)
                return;
            foreach (XmlElement noeudSection in noeudEpisode.SelectNodes("Section"))
            {
                Section section = new Section();
                foreach (XmlElement noeudTour in noeudSection.SelectNodes("Turn"))
                {
                    string code = noeudTour.GetAttribute("speaker");
                    // A turn naming an undeclared speaker, or none (empty id), gets a speaker
                    // carrying only that code. That speaker is added once and shared by later
                    // turns with the same code.
                    if (!locuteurs.ContainsKey(code))
                        locuteurs[code] = new Speaker { CodeSrap = code };
                    section.getEveryTurns().Add(new Turn { mySpeaker = locuteurs[code] });
                }
                _episode.getEverySections().Add(section);
            }
        }

        public Episode getEpisode()
        {
            return _episode;
        }
    }

    public class Episode
    {
        private ArrayList _sections = new ArrayList();

        public ArrayList getEverySections()
        {
            return _sections;
        }
    }

    public class Section
    {
        private ArrayList _turns = new ArrayList();

        public ArrayList getEveryTurns()
        {
            return _turns;
        }
    }

    public class Turn
    {
        public Speaker mySpeaker;
    }

    public class Speaker
    {
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public string Fonction { get; set; }
        public string Civilite { get; set; }
        public string CodeSrap { get; set; }
    }
}
