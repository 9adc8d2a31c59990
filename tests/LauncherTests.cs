/*
 * Drives the launcher's AutoUpdate against ServeurMiseAJour. Each test starts from a fresh
 * database whose update URL points at the server's maj folder, runs in a new temporary application
 * folder set as the current directory, and collects the messages the updater reports through a
 * BackgroundWorker. Publier lays out a release as version.txt plus VELMETRA.zip in a server
 * folder. Two more tests check that the client form saves its contact and that EncDec.Encrypt
 * matches TripleDES in ECB mode with an MD5-derived key and Base64 output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using IxneVio;
using PridaTec;
using VELMETRA_Launcher.Classes;
using Xunit;
using ZalraNex;

namespace BackEnd.Tests
{
    public class LauncherTests : AvecContexte
    {
        private readonly string _application = DossierTemporaire();
        private readonly string _ancienRepertoire = Environment.CurrentDirectory;
        private readonly ServeurMiseAJour _serveur = new ServeurMiseAJour();
        private readonly List<string> _messages = new List<string>();
        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerReportsProgress = true };

        public LauncherTests()
        {
            // The constructor body runs after AvecContexte's constructor, so the URL is stored in
            // the fresh database.
            new ParameterController().Update(Parameter.ApplicationParameters.URLServerUpdate, _serveur.Adresse + "maj");
            // Relative file names in the tests then resolve inside the temporary application
            // folder.
            Environment.CurrentDirectory = _application;
            // Each string passed as UserState is recorded, so the tests can compare the exact
            // sequence of messages.
            _worker.ProgressChanged += (sender, e) => _messages.Add((string)e.UserState);
        }

        /// <summary>
        /// Restores the directory and stops the server, which ends its thread, before the base
        /// class puts dbconfig.xml back.
        /// </summary>
        public override void Dispose()
        {
            Environment.CurrentDirectory = _ancienRepertoire;
            _serveur.Dispose();
            base.Dispose();
        }

        private void Publier(string dossier, string version, params string[] fichiers)
        {
            string publication = Path.Combine(_serveur.Dossier, dossier);
            Directory.CreateDirectory(publication);
            // version.txt holds the version followed by a newline.
            File.WriteAllText(Path.Combine(publication, "version.txt"), version + "\n");
            string contenu = DossierTemporaire();
            foreach (string fichier in fichiers)
                File.WriteAllText(Path.Combine(contenu, fichier), "nouveau " + fichier);
            // The package holds each file at its top level, with content "nouveau " + its name.
            Utils.ZipFiles(Path.Combine(publication, "VELMETRA.zip"), Array.ConvertAll(fichiers, f => Path.Combine(contenu, f)));
        }

        [Fact]
        public void MiseAJourTrouveeEtInstallee()
        {
            // An existing launcher in the application folder, which the update must replace.
            File.WriteAllText("VELMETRA_Launcher.exe", "ancien lanceur");
            Publier("maj", "9.0.0.0", "VELMETRA.EXE", "VELMETRA_Launcher.exe");
            // false asks for the normal channel, not beta; true means an update was installed.
            Assert.True(AutoUpdate.UpdateFiles(_worker, false));
            Assert.Equal("nouveau VELMETRA.EXE", File.ReadAllText("VELMETRA.EXE"));
            Assert.Equal("nouveau VELMETRA_Launcher.exe", File.ReadAllText("VELMETRA_Launcher.exe"));
            // The replaced launcher is kept with a .old suffix.
            Assert.Equal("ancien lanceur", File.ReadAllText("VELMETRA_Launcher.exe.old"));
            Assert.True(AutoUpdate.IsLanceurMAJ);
            // Exactly two progress messages are expected, in this order.
            Assert.Equal(new[] { "Recherche d'une mise à jour...", "Installation de la version 9.0.0.0..." }, _messages);
        }

        [Fact]
        public void AucuneMiseAJour()
        {
            // With nothing published, the server answers 404 and no update is reported.
            Assert.False(AutoUpdate.UpdateFiles(_worker, false));
            Publier("maj", "0.9.0.0", "VELMETRA.EXE");
            Assert.False(AutoUpdate.UpdateFiles(_worker, false));
            Assert.False(File.Exists("VELMETRA.EXE"));
        }

        [Fact]
        public void VersionBeta()
        {
            Publier("maj", "0.9.0.0", "VELMETRA.EXE");
            Publier("maj/beta", "9.1.0.0", "BETA.txt");
            Assert.True(AutoUpdate.UpdateFiles(_worker, true));
            Assert.Equal("nouveau BETA.txt", File.ReadAllText("BETA.txt"));
            Assert.False(File.Exists("VELMETRA.EXE"));
            // The beta package has no launcher file, so IsLanceurMAJ stays false.
            Assert.False(AutoUpdate.IsLanceurMAJ);
        }

        [Fact]
        public void IdentiteDuClientEnregistree()
        {
            bool reponse = false;
            // Valider is expected to report true through ResponseHandler and to save the contact,
            // which ContactController reads back.
            new VELMETRA_Launcher.ViewModels.InfosClientViewModel { CodeContact = "C7", Nom = "Martin", Prenom = "Paul", PosteTravail = "P7", ResponseHandler = r => reponse = r }.Valider();
            Assert.True(reponse);
            Assert.Equal("C7", new ContactController().getContact().CodeContact);
        }

        [Fact]
        public void ArgumentChiffre()
        {
            // Ciphertext of a fixed sample text under the launcher key.
            string chiffre = EncDec.Encrypt("10:30VELMETRA_2011_Launcher10:30", "VELMETRA_2011_Launcher");
            // A different key must give a different ciphertext.
            Assert.NotEqual(chiffre, EncDec.Encrypt("10:30VELMETRA_2011_Launcher10:30", "autre"));
            using (TripleDES tripleDes = TripleDES.Create())
            {
                // The key is the 16-byte MD5 of the UTF-8 key text; decryption uses ECB with
                // default PKCS7 padding, so Encrypt must produce Base64 of exactly that cipher.
                tripleDes.Key = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("VELMETRA_2011_Launcher"));
                tripleDes.Mode = CipherMode.ECB;
                byte[] octets = Convert.FromBase64String(chiffre);
                Assert.Equal("10:30VELMETRA_2011_Launcher10:30", Encoding.UTF8.GetString(tripleDes.CreateDecryptor().TransformFinalBlock(octets, 0, octets.Length)));
            }
        }
    }
}
