/*
 * Fronts the SRAP web service: a licence token is needed to queue a file, each queued element
 * carries its own FTP object, and lanceFTP runs that transfer on a background thread.
 * lanceDecodage starts or resumes transcription jobs, which are tracked by job id in two
 * dictionaries under one lock until donneAvancement sees them finish and downloads the result.
 * Every progress report, raised here or by an FTP object, is stored on its element and relayed
 * through AvancementChanged. The public donneAvancement answers status queries from disk, the
 * queue, the running transfer and the tracked jobs, in that order. Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using OACT_Licence;
using SELLELIN.WS_FTP;

namespace SELLELIN
{
    /// <summary>
    /// Accès au service SRAP : file d'attente des fichiers, envoi FTP, transcription et avancement
    /// </summary>
    public class SRAP
    {
        /// <summary>
        /// Intervalle d'interrogation de l'avancement d'une transcription (ms)
        /// </summary>
        private const double INTERVALLE_AVANCEMENT = 1000;

        /// <summary>
        /// Created lazily by Instance on first access; the constructor is private, so Instance is
        /// the only way in.
        /// </summary>
        private static SRAP _Instance;
        private Licence _licence;
        private string _codeContact;
        private IFtpService _wsFTP;
        /// <summary>
        /// The element most recently handed to lanceFTP; status queries and envoyerInfoAudio read
        /// it, and nothing here clears it when the transfer ends.
        /// </summary>
        private ElementFileAttente _elemEnCours;
        /// <summary>
        /// Job id to element for transcriptions being followed; _timers uses the same keys, and
        /// both are only touched while holding the lock on this dictionary.
        /// </summary>
        private Dictionary<string, ElementFileAttente> _decodages = new Dictionary<string, ElementFileAttente>();
        private Dictionary<string, MonTimer> _timers = new Dictionary<string, MonTimer>();

        /// <summary>
        /// Tout avancement FTP et SRAP, pour le programme
        /// </summary>
        public event FTP.AvancementEventHandler AvancementChanged;

        public static SRAP Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SRAP();
                }
                return _Instance;
            }
        }

        private SRAP()
        {
        }

        /// <summary>
        /// Must run before queueing: until then _licence is null, so NbQueueFile reports 0 and
        /// every token request fails with a fixed message.
        /// </summary>
        public void Initialize(Licence licence, string codeContact, bool bIdentification)
        {
            _licence = licence;
            _codeContact = codeContact;
            FileAttente.Instance.Initialize(this);
            _wsFTP = new FtpService();
        }

        public int NbQueueFile
        {
            get { return _licence == null ? 0 : FileAttente.Instance.NbQueueFile; }
        }

        /// <summary>
        /// Demande un jeton à la licence ; en cas de refus, renvoie le message de la licence
        /// </summary>
        private string donneJeton(out bool bJeton)
        {
            bJeton = false;
            if (_licence == null)
            {
                return "Licence non initialisée";
            }
            return _licence.donneJeton(out bJeton);
        }

        public bool ajouterALaFileAttente(string fichierAudio, string projet, string fichierTranscription, string adresseMail, string description, bool confidentiel, out string messageErreur, string fichierOriginal = "")
        {
            bool bJeton;
            string jeton = donneJeton(out bJeton);
            if (!bJeton)
            {
                messageErreur = jeton;
                return false;
            }
            // Each element gets its own FTP object, which holds the token used for every later
            // web-service call about that element.
            FTP ftp = new FTP(FileAttente.Instance, _wsFTP, jeton, this);
            ElementFileAttente elem = new ElementFileAttente(fichierAudio, projet, fichierTranscription, adresseMail, description, confidentiel, ftp, fichierOriginal);
            return FileAttente.Instance.ajouterALaFileAttente(elem, out messageErreur);
        }

        public bool supprimerDeLaFileAttente(string fichierAudio, string projet)
        {
            return FileAttente.Instance.supprimerDeLaFileAttente(fichierAudio, projet);
        }

        /// <summary>
        /// Lance l'envoi FTP de l'élément dans son propre thread
        /// </summary>
        internal bool lanceFTP(FileAttente fileAttente, ElementFileAttente elem, out string messageErreur)
        {
            messageErreur = "";
            _elemEnCours = elem;
            // Removing before adding keeps the relay attached exactly once, even if the same
            // element is launched again.
            elem.FTPElem.AvancementChanged -= relaieAvancement;
            elem.FTPElem.AvancementChanged += relaieAvancement;
            elem.FTPElem.setElem(elem);
            Thread thread = new Thread(elem.FTPElem.ThreadEnvoiFTP);
            // A background thread does not keep the process alive on exit. The method returns true
            // with an empty message; failures arrive later as progress events.
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        /// <summary>
        /// Nom du fichier sur le serveur FTP : l'original s'il existe, sinon le fichier converti
        /// </summary>
        private static string nomDistant(ElementFileAttente elem)
        {
            // Both conditions are needed: an original path that was set but is gone from disk
            // falls back to the converted file. donneIDJob and lanceDecodage both use this, so
            // they refer to the same remote name.
            if (!elem.OriginalFileName.Equals("") && File.Exists(elem.OriginalFileName))
            {
                return elem.nomFichierOriginalSansRep();
            }
            return elem.nomFichierSansRep();
        }

        private string donneIDJob(ElementFileAttente elem)
        {
            // Replies are '#'-separated: "OK#123" yields "123", and any other first field yields
            // null.
            string[] reponse = _wsFTP.donneIDJob(elem.FTPElem.Jeton, elem.ProjectName, nomDistant(elem)).Split('#');
            return reponse[0] == "OK" ? reponse[1] : null;
        }

        /// <summary>
        /// SRAP tient-il déjà un traitement pour ce fichier ?
        /// </summary>
        internal bool asAnID(ElementFileAttente elem)
        {
            return donneIDJob(elem) != null;
        }

        /// <summary>
        /// Demande la transcription du fichier envoyé et en suit l'avancement
        /// </summary>
        internal void lanceDecodage(ElementFileAttente elem)
        {
            // An existing job on the server is reused, so a file already submitted is followed
            // rather than submitted again.
            string job = donneIDJob(elem);
            if (job == null)
            {
                string[] reponse = _wsFTP.lanceDecodage(elem.FTPElem.Jeton, elem.ProjectName, nomDistant(elem), elem.AdresseMailContact, elem.Description).Split('#');
                if (reponse[0] != "OK")
                {
                    // On refusal the element is not registered, so nothing follows it.
                    genereUnEvenementAvancement("ERROR", reponse[1], 0, elem, "");
                    return;
                }
                job = reponse[1];
            }
            // Avancement is set on the element before it is registered, so the status query over
            // _decodages finds a non-null value for entries added here.
            elem.AvancementSRAP = AvancementSRAP.TranscriptionEnCours;
            genereUnEvenementAvancement("SRAP", "Transcription en cours", 0, elem, job);
            lock (_decodages)
            {
                // The indexers overwrite, so registering the same job id twice replaces the
                // element and timer instead of throwing.
                _decodages[job] = elem;
                _timers[job] = new MonTimer(INTERVALLE_AVANCEMENT, elem, job, this);
            }
        }

        private void finDecodage(string job)
        {
            lock (_decodages)
            {
                _decodages.Remove(job);
                _timers.Remove(job);
            }
        }

        /// <summary>
        /// Avancement d'une transcription ; une fois finie, elle est téléchargée. Renvoie vrai tant qu'elle est en cours.
        /// </summary>
        internal bool donneAvancement(string job, ElementFileAttente elem)
        {
            // Reply layout: status, percentage in invariant culture, a done flag and, when done,
            // the remote file to fetch. "OK#42.5#0" reports 42.5 and returns true; "OK#100#1#x"
            // stops tracking, downloads x into TranscriptionFileName and returns false.
            string[] reponse = _wsFTP.donneAvancement(elem.FTPElem.Jeton, job).Split('#');
            if (reponse[0] != "OK")
            {
                // A failed query stops tracking before the error is reported.
                finDecodage(job);
                genereUnEvenementAvancement("ERROR", reponse[1], 0, elem, job);
                return false;
            }
            genereUnEvenementAvancement("SRAP", "Transcription en cours", float.Parse(reponse[1], CultureInfo.InvariantCulture), elem, job);
            if (reponse[2] != "1")
            {
                return true;
            }
            // Tracking stops before the download, so a status query made during it no longer finds
            // the job in _decodages.
            finDecodage(job);
            elem.FTPElem.telechargeFichier(reponse[3], elem.TranscriptionFileName);
            return false;
        }

        /// <summary>
        /// Avancement du traitement d'un fichier : en attente, en envoi, en transcription ou transcrit.
        /// L'identification n'a pas de traitement à part chez SRAP.
        /// </summary>
        public AvancementEventArgs donneAvancement(string fichierAudio, string fichierTranscription, string projet, bool securise, bool enIdentification, bool identificationSeule)
        {
            // A throwaway element with no FTP object, used only to carry the returned event
            // arguments.
            ElementFileAttente elem = new ElementFileAttente(fichierAudio, projet, fichierTranscription, "", "", securise, null);
            // A received transcription takes precedence over every other state; for secured files
            // the copy with the .ENC suffix also counts.
            if (File.Exists(fichierTranscription) || (securise && File.Exists(fichierTranscription + ".ENC")))
            {
                return new AvancementEventArgs("SRAP", "Transcription Reçue", 100, elem, "");
            }
            if (_licence != null)
            {
                int place, taille;
                if (FileAttente.Instance.isInQueue(fichierAudio, projet, out place, out taille))
                {
                    // Example: the third of five queued files gives "En attente (3/5)".
                    return new AvancementEventArgs("FTP", "En attente (" + place + "/" + taille + ")", 0, elem, "");
                }
                // Only the most recently launched element is checked, and only while the queue
                // still reports its transfer as running; before its first progress event a default
                // report is returned.
                if (_elemEnCours != null && _elemEnCours.cmp(fichierAudio, projet) && FileAttente.Instance.isFTPRunning(fichierAudio, projet))
                {
                    return _elemEnCours.Avancement ?? new AvancementEventArgs("FTP", "Transfert FTP en cours", 0, _elemEnCours, "");
                }
            }
            lock (_decodages)
            {
                // Returns the last report stored on the first tracked element matching the file
                // and project.
                foreach (ElementFileAttente decodage in _decodages.Values)
                {
                    if (decodage.cmp(fichierAudio, projet))
                    {
                        return decodage.Avancement;
                    }
                }
            }
            return new AvancementEventArgs("SRAP", "Aucun traitement en cours", 0, elem, "");
        }

        /// <summary>
        /// Envoie en arrière-plan une transcription corrigée à SRAP
        /// </summary>
        public void envoyerTranscription(string cheminTranscription, string projet)
        {
            bool bJeton;
            string jeton = donneJeton(out bJeton);
            // Without a token, the FTP object gets no web service and the refusal message is
            // passed in the token's place.
            FTP ftp = new FTP(null, bJeton ? _wsFTP : null, jeton, this);
            ftp.AvancementChanged += relaieAvancement;
            ElementFileAttente elem = new ElementFileAttente(cheminTranscription, projet, cheminTranscription, "", "", false, ftp);
            ftp.setElem(elem);
            // Example: project P1 and C:\t\a.xml give the remote path /P1/a.xml.
            string cheminDistant = "/" + projet + "/" + Path.GetFileName(cheminTranscription);
            Thread thread = new Thread(() => ftp.envoyerFichier(cheminDistant, cheminTranscription));
            thread.IsBackground = true;
            thread.Start();
        }

        internal void envoyerInfoAudio(string fichier, string projet, string info, string format, int frequence, int voies, string echantillon, int debit, string metadonnees, TimeSpan duree)
        {
            // The token comes from the element of the last launched transfer, or is an empty
            // string before any launch.
            string jeton = _elemEnCours == null ? "" : _elemEnCours.FTPElem.Jeton;
            // Fields are joined with '#' in this fixed order, so a wav file at 44100 Hz with 2
            // channels appears as ...#wav#44100#2#...
            _wsFTP.envoyerInfoAudio(jeton, projet, Path.GetFileName(fichier), string.Join("#", info, format, frequence, voies, echantillon, debit, metadonnees, duree));
        }

        internal void transcriptionTransferee(ElementFileAttente elem, string cheminDistant)
        {
            string[] reponse = _wsFTP.transcriptionTransferee(elem.FTPElem.Jeton, elem.ProjectName, cheminDistant).Split('#');
            // Success raises no event; only a refusal is reported.
            if (reponse[0] != "OK")
            {
                genereUnEvenementAvancement("ERROR", reponse[1], 0, elem, "");
            }
        }

        private void genereUnEvenementAvancement(string categorie, string message, float pourcentage, ElementFileAttente elem, string job)
        {
            AvancementEventArgs avt = new AvancementEventArgs(categorie, message, pourcentage, elem, job);
            // Stored on the element so later status queries return the latest report.
            elem.Avancement = avt;
            relaieAvancement(this, avt);
        }

        private void relaieAvancement(object sender, AvancementEventArgs ae)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            FTP.AvancementEventHandler handler = AvancementChanged;
            if (handler != null)
            {
                handler(sender, ae);
            }
        }
    }
}
