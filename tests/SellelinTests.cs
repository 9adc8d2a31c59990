/*
 * Integration tests for the SELLELIN transfer queue, run against a local FTP server.
 * ElementFileAttente items go into the FileAttente singleton. The tests record the
 * AvancementEventArgs raised by the SRAP singleton and check message order, percentages, server
 * files and the transcription XML written beside the audio. The queue works on another thread, so
 * events are stored under a lock and checks poll through Attendre. Each instance uses its own
 * project directory and a random reference that names its server folder. Dispose waits for the
 * queue to drain before unsubscribing and stopping the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using OACT_Licence;
using SELLELIN;
using SELLELIN.WS_FTP;
using Xunit;

namespace BackEnd.Tests
{
    public class SellelinTests : IDisposable
    {
        /// <summary>
        /// Written by the worker's events and read by the test thread; every access locks the list
        /// itself.
        /// </summary>
        private readonly List<AvancementEventArgs> _evenements = new List<AvancementEventArgs>();
        private readonly string _projet = AvecBase.DossierTemporaire();
        /// <summary>
        /// A GUID in hex without dashes, used both as project reference and as folder name on the
        /// server.
        /// </summary>
        private readonly string _ref = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Set only by tests that start a server; Dispose stops it when present.
        /// </summary>
        private ServeurFtp _serveur;

        public SellelinTests()
        {
            // SRAP is a singleton shared by all tests, so the handler added here is removed in
            // Dispose to keep later instances from recording into this list.
            SRAP.Instance.Initialize(Licence.getInstance("C1", "CLE", null), "C1", false);
            SRAP.Instance.AvancementChanged += Recu;
        }

        public void Dispose()
        {
            // Waits up to 300 × 100 ms, about 30 seconds, while an item is processing or still
            // queued, then carries on regardless.
            for (int i = 0; i < 300 && (FileAttente.Instance.TraitementEnCours || FileAttente.Instance.NbQueueFile > 0); i++)
                Thread.Sleep(100);
            SRAP.Instance.AvancementChanged -= Recu;
            if (_serveur != null)
                _serveur.Dispose();
        }

        private void Recu(object sender, AvancementEventArgs e)
        {
            lock (_evenements)
                _evenements.Add(e);
        }

        /// <summary>
        /// Events for one file as "Categorie:Message", in arrival order, the form the assertions
        /// compare.
        /// </summary>
        private List<string> Messages(string fichier)
        {
            lock (_evenements)
                return _evenements.Where(e => e.FileName == fichier).Select(e => e.Categorie + ":" + e.Message).ToList();
        }

        /// <summary>
        /// Checks every 100 ms, up to secondes × 10 times (30 seconds by default), then asserts
        /// once more. A failure message lists every recorded event.
        /// </summary>
        private void Attendre(Func<bool> condition, int secondes = 30)
        {
            for (int i = 0; i < secondes * 10 && !condition(); i++)
                Thread.Sleep(100);
            lock (_evenements)
                Assert.True(condition(), string.Join("\n", _evenements.Select(e => e.FileName + " " + e.Categorie + ":" + e.Message)));
        }

        // Un élément dont le FTP tient un jeton, comme SRAP le fait une fois la licence passée
        private ElementFileAttente Element(string audio, string original = "")
        {
            // The FTP object is bound to the FileAttente and SRAP singletons. The expected
            // transcription is the audio path with an .xml extension, and the original path is
            // passed through.
            FTP ftp = new FTP(FileAttente.Instance, new FtpService(), "JETON-TEST", SRAP.Instance);
            return new ElementFileAttente(audio, _ref, Path.ChangeExtension(audio, ".xml"), "paul@exemple.fr", "Entretien", false, ftp, original);
        }

        private static void Ajouter(ElementFileAttente elem)
        {
            string erreur;
            Assert.True(FileAttente.Instance.ajouterALaFileAttente(elem, out erreur));
        }

        [Fact]
        public void LaFileAttenteSArreteALaLicence()
        {
            string erreur;
            // With the licence set up in the constructor, SRAP refuses to enqueue and returns
            // Licence.MESSAGE_REFUS, and the queue stays empty.
            Assert.False(SRAP.Instance.ajouterALaFileAttente(Path.Combine(_projet, "a.wav"), _ref, Path.Combine(_projet, "a.xml"), "", "", false, out erreur));
            Assert.Equal(Licence.MESSAGE_REFUS, erreur);
            Assert.Equal(0, SRAP.Instance.NbQueueFile);

            File.WriteAllText(Path.Combine(_projet, "corrige.html"), "<body/>");
            // Sending a corrected transcription reports the licence problem later, as an ERROR
            // event for that file.
            SRAP.Instance.envoyerTranscription(Path.Combine(_projet, "corrige.html"), _ref);
            Attendre(() => Messages(Path.Combine(_projet, "corrige.html")).Contains("ERROR:Pb licence"));
        }

        [Fact]
        public void EnvoiTranscriptionEtFileAttente()
        {
            // Throttled to 256 × 1024 bytes per second so that the larger file a is still
            // uploading when progress is sampled.
            _serveur = new ServeurFtp(256 * 1024);
            string a = Audio.Sinus(Path.Combine(_projet, "a.wav"), 44100, 2, 3);
            string b = Audio.Sinus(Path.Combine(_projet, "b.wav"), 8000, 1, 1);
            AvancementEventArgs pendantLEnvoi = null;
            // On the first in-progress upload event for a, the status is captured as
            // donneAvancement reports it mid-transfer.
            SRAP.Instance.AvancementChanged += (sender, e) =>
            {
                if (pendantLEnvoi == null && e.FileName == a && e.Message.StartsWith("Transfert FTP en cours"))
                    pendantLEnvoi = SRAP.Instance.donneAvancement(a, Path.ChangeExtension(a, ".xml"), _ref, false, false, false);
            };
            Ajouter(Element(a));
            Ajouter(Element(b));
            int place, taille;
            // After two adds the waiting count is 1, so one item has already left the list. b is
            // place 1 of 1, and the status message shows it as "(place/size)".
            Assert.True(FileAttente.Instance.isInQueue(b, _ref, out place, out taille));
            Assert.Equal(1, place);
            Assert.Equal(1, taille);
            Assert.Equal(1, SRAP.Instance.NbQueueFile);
            Assert.Equal("En attente (1/1)", SRAP.Instance.donneAvancement(b, Path.ChangeExtension(b, ".xml"), _ref, false, false, false).Message);

            // The checks on a below rely on a being finished once b's transcription exists.
            Attendre(() => File.Exists(Path.ChangeExtension(b, ".xml")));
            Assert.StartsWith("Transfert FTP en cours", pendantLEnvoi.Message);
            // The upload is byte-identical and lands in the folder named after the reference.
            Assert.Equal(File.ReadAllBytes(a), File.ReadAllBytes(Path.Combine(_serveur.Dossier, _ref, "a.wav")));
            XmlDocument transcription = new XmlDocument();
            transcription.Load(Path.ChangeExtension(a, ".xml"));
            // The Section's endTime matches the last argument given to Audio.Sinus for a.
            Assert.Equal("S1", transcription.SelectSingleNode("/Trans/Episode/Section/Turn/@speaker").Value);
            Assert.Equal("3", transcription.SelectSingleNode("/Trans/Episode/Section/@endTime").Value);

            // With repeated upload-progress messages set aside, the expected sequence is upload
            // done, transcription running, then result received.
            List<string> suite = Messages(a).Where(m => !m.StartsWith("FTP:Transfert FTP en cours")).Distinct().ToList();
            Assert.Equal(new[] { "FTP:Transfert FTP terminé", "SRAP:Transcription en cours", "FTP:Transcription Reçue" }, suite);
            // SRAP events for a report 0, 50 and 100 percent, in that order.
            Assert.Equal(new[] { 0f, 50f, 100f }, _evenements.Where(e => e.FileName == a && e.Categorie == "SRAP").Select(e => e.Pourcentage));
            // After the first SRAP event, "Transfert FTP en cours" events belong to fetching the
            // result, and their percentage stays within 0 to 100.
            List<AvancementEventArgs> telechargement = _evenements.Where(e => e.FileName == a).SkipWhile(e => e.Categorie != "SRAP").Where(e => e.Message.StartsWith("Transfert FTP en cours")).ToList();
            Assert.NotEmpty(telechargement);
            Assert.All(telechargement, e => Assert.InRange(e.Pourcentage, 0f, 100f));
            Assert.NotEqual("", _evenements.First(e => e.FileName == a && e.Categorie == "SRAP").IdJob);
            AvancementEventArgs fini = SRAP.Instance.donneAvancement(a, Path.ChangeExtension(a, ".xml"), _ref, false, false, false);
            Assert.Equal("Transcription Reçue", fini.Message);
            Assert.Equal(100f, fini.Pourcentage);

            // Un fichier que SRAP connaît déjà n'est pas renvoyé
            File.Delete(Path.Combine(_serveur.Dossier, _ref, "a.wav"));
            // With both the server copy and the local XML gone, the re-added item still gets its
            // transcription and the audio is not uploaded again.
            File.Delete(Path.ChangeExtension(a, ".xml"));
            Ajouter(Element(a));
            Attendre(() => File.Exists(Path.ChangeExtension(a, ".xml")));
            Assert.False(File.Exists(Path.Combine(_serveur.Dossier, _ref, "a.wav")));
        }

        [Fact]
        public void SuppressionDeLaFileEtAbandonDeLEnvoi()
        {
            // A slower throttle and a longer file keep the upload running long enough to cancel it
            // midway.
            _serveur = new ServeurFtp(128 * 1024);
            string a = Audio.Sinus(Path.Combine(_projet, "a.wav"), 44100, 2, 10);
            string b = Audio.Sinus(Path.Combine(_projet, "b.wav"), 8000, 1, 1);
            Ajouter(Element(a));
            Ajouter(Element(b));
            // A waiting item can be removed: the call returns true and the queue empties.
            Assert.True(SRAP.Instance.supprimerDeLaFileAttente(b, _ref));
            Assert.Equal(0, SRAP.Instance.NbQueueFile);
            Attendre(() => Messages(a).Any(m => m.StartsWith("FTP:Transfert FTP en cours")));
            // The item being sent is no longer in the waiting list, so the call returns false, yet
            // its upload is still cancelled, as the next wait shows.
            Assert.False(SRAP.Instance.supprimerDeLaFileAttente(a, _ref));
            Attendre(() => Messages(a).Contains("FTP:Transfert FTP annulé"));
            // The pause lets any late retry or SRAP event arrive before asserting that none did.
            Thread.Sleep(1500);
            Assert.DoesNotContain("ERROR:Je relance automatiquement", Messages(a));
            Assert.DoesNotContain(Messages(a), m => m.StartsWith("SRAP"));
            Assert.Empty(Messages(b));
        }

        [Fact]
        public void UnEnvoiEnEchecEstRelanceUneSeuleFois()
        {
            // The config gets a password the server rejects, so every login fails.
            _serveur = new ServeurFtp(0, "autre");
            string a = Audio.Sinus(Path.Combine(_projet, "a.wav"), 8000, 1, 1);
            Ajouter(Element(a));
            // Exactly three errors are expected, one of them the automatic-retry notice. The pause
            // afterwards gives any further retry time to appear.
            Attendre(() => Messages(a).Count(m => m.StartsWith("ERROR:")) >= 3, 20);
            Thread.Sleep(1500);
            List<string> messages = Messages(a);
            Assert.Equal(1, messages.Count(m => m == "ERROR:Je relance automatiquement"));
            Assert.Equal(3, messages.Count(m => m.StartsWith("ERROR:")));
            Assert.False(File.Exists(Path.Combine(_serveur.Dossier, _ref, "a.wav")));
        }

        [Fact]
        public void RepriseEtFichierOriginal()
        {
            _serveur = new ServeurFtp();
            string r = Audio.Sinus(Path.Combine(_projet, "r.wav"), 8000, 1, 2);
            byte[] contenu = File.ReadAllBytes(r);
            Directory.CreateDirectory(Path.Combine(_serveur.Dossier, _ref));
            // Half the file is placed on the server first, so the upload must resume; the server
            // copy ends up whole.
            File.WriteAllBytes(Path.Combine(_serveur.Dossier, _ref, "r.wav"), contenu.Take(contenu.Length / 2).ToArray());
            Ajouter(Element(r));
            Attendre(() => File.Exists(Path.ChangeExtension(r, ".xml")));
            Assert.Contains("FTP:Reprise transfert FTP", Messages(r));
            Assert.Equal(contenu, File.ReadAllBytes(Path.Combine(_serveur.Dossier, _ref, "r.wav")));

            // Fichier déjà entier sur le serveur : rien à reprendre, le fichier local n'est plus tenu
            string entier = Audio.Sinus(Path.Combine(_projet, "entier.wav"), 8000, 1, 1);
            // This file is already whole on the server. After completion it can be opened with
            // FileShare.None, so nothing still holds it open.
            File.Copy(entier, Path.Combine(_serveur.Dossier, _ref, "entier.wav"));
            Ajouter(Element(entier));
            Attendre(() => Messages(entier).Contains("FTP:Transcription Reçue"));
            using (File.Open(entier, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }

            string converti = Audio.Sinus(Path.Combine(_projet, "c.wav"), 8000, 1, 1);
            string original = Audio.Sinus(Path.Combine(_projet, "original.wav"), 22050, 2, 1);
            // With an original given, the original goes to the server instead of the converted
            // file, and the transcription's audio_filename names the original.
            Ajouter(Element(converti, original));
            Attendre(() => Messages(converti).Contains("FTP:Transcription Reçue"));
            Assert.True(File.Exists(Path.Combine(_serveur.Dossier, _ref, "original.wav")));
            Assert.False(File.Exists(Path.Combine(_serveur.Dossier, _ref, "c.wav")));
            Assert.Equal("original.wav", XmlRacine(Path.ChangeExtension(converti, ".xml")).GetAttribute("audio_filename"));
        }

        private static XmlElement XmlRacine(string fichier)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fichier);
            return document.DocumentElement;
        }

        [Fact]
        public void EnvoiDUneTranscriptionCorrigee()
        {
            _serveur = new ServeurFtp();
            string corrige = Path.Combine(_projet, "corrige.html");
            File.WriteAllText(corrige, "<body>bonjour</body>");
            // The FTP object has no queue and gets its element through setElem. The handler is
            // attached to it directly because events come from the FTP object itself.
            FTP ftp = new FTP(null, new FtpService(), "JETON-TEST", SRAP.Instance);
            ftp.setElem(new ElementFileAttente(corrige, _ref, corrige, "", "", false, ftp));
            ftp.AvancementChanged += Recu;
            Directory.CreateDirectory(Path.Combine(_serveur.Dossier, _ref));
            // The remote folder is created on disk first. A manual transcription ends with a
            // "Transcription manuelle envoyée" event after the transfer finishes.
            ftp.envoyerFichier("/" + _ref + "/corrige.html", corrige);
            Assert.Equal("<body>bonjour</body>", File.ReadAllText(Path.Combine(_serveur.Dossier, _ref, "corrige.html")));
            Assert.Equal(new[] { "FTP:Transfert FTP terminé", "FTP:Transcription manuelle envoyée" }, Messages(corrige).Where(m => !m.StartsWith("FTP:Transfert FTP en cours")));
        }
    }
}
