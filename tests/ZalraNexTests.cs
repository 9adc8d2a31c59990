/*
 * Tests the data controllers and the shared Context.Current against a real database and project
 * folder. Areas covered are contacts, parameters, projects, audio files, speakers, schema upgrade
 * and migration, and the background worker. The helpers build a project whose creation and
 * modification timestamps are equal. They save it and clear the cached project list so the next
 * read reloads it, and insert audio-file rows. The Transcription constant is a small document with
 * two speakers and three turns, which several tests write into a project's transcription folder.
 * Tests that change the working directory or the database restore them in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IxneVio;
using OACT_Licence;
using PridaTec;
using PrilaDor;
using SELLELIN;
using Xunit;
using ZalraNex;

namespace BackEnd.Tests
{
    public class ZalraNexTests : AvecContexte
    {
        /// <summary>
        /// When no date is given, both timestamps take the current time as dd/MM/yyyy HH:mm:ss.
        /// Both alert mail fields start as empty strings, not null.
        /// </summary>
        private static Projet NouveauProjet(string titre, AvancementProjet avancement = AvancementProjet.CollecteBandesEnAttente, string date = null)
        {
            string maintenant = date ?? DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            return new Projet { TitreP = titre, AvancementP = avancement, DateCreationP = maintenant, DateModificationP = maintenant, MailAlertePrincipalP = "", MailAlerteSecondaireP = "" };
        }

        /// <summary>
        /// Save with true returns the new reference, which is stored back on the object. Clearing
        /// ProjectList makes the context rebuild the list on its next read, as the
        /// ContexteProjetCourantEtFileAttente test shows.
        /// </summary>
        private static Projet Enregistrer(Projet projet)
        {
            projet.ReferenceP = new ProjectController().Save(projet, true);
            Context.Current.ProjectList = null;
            return projet;
        }

        /// <summary>
        /// The row reference is the name with "R-" in front, so "b.wav" gives "R-b.wav". Volume
        /// starts at 1 and the original-file field is empty.
        /// </summary>
        private static FichierAudio Fichier(string nom, string reference, int piste = 1, AvancementFichierAudio avancement = AvancementFichierAudio.TransfertFTPEnCours)
        {
            FichierAudio fichier = new FichierAudio { NomFA = nom, ReferenceFA = "R-" + nom, ReferenceProjetFA = reference, NumeroPiste = piste, AvancementFA = avancement, NiveauVolumeFA = 1f, FichierOriginal = "" };
            new AudioFileController().Insert(fichier);
            return fichier;
        }

        /// <summary>
        /// Speaker S1 has name fields set, while S2 has only a function and a civility. The two
        /// sections cover 0 to 9 and 9 to 12, and audio_filename is m.wav.
        /// </summary>
        private const string Transcription = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Trans audio_filename=\"m.wav\"><Speakers>"
            + "<Speaker id=\"S1\" nom=\"Martin\" prenom=\"Paul\" fonction=\"\" civilite=\"Monsieur\"/><Speaker id=\"S2\" nom=\"\" prenom=\"\" fonction=\"Présidente\" civilite=\"Madame\"/></Speakers>"
            + "<Episode><Section startTime=\"0\" endTime=\"9\"><Turn speaker=\"S1\" startTime=\"0\" endTime=\"4\"><Sync time=\"0\"/>bonjour</Turn><Turn speaker=\"S2\" startTime=\"4\" endTime=\"9\"><Sync time=\"4\"/>merci</Turn></Section>"
            + "<Section startTime=\"9\" endTime=\"12\"><Turn speaker=\"S1\" startTime=\"9\" endTime=\"12\"><Sync time=\"9\"/>au revoir</Turn></Section></Episode></Trans>";

        [Fact]
        public void Contact()
        {
            ContactController contacts = new ContactController();
            // With no contact stored, getContact returns null. After two inserts, it returns the
            // second one, and CurrentContact follows it.
            Assert.Null(contacts.getContact());
            contacts.Insert(new Contact { CodeContact = "C1", Nom = "Martin", Prenom = "Paul", PosteTravail = "P1" });
            contacts.Insert(new Contact { CodeContact = "C2", Nom = "Durand", Prenom = "Anne", PosteTravail = "P2" });
            Assert.Equal("Durand", contacts.getContact().Nom);
            Assert.Equal("C2", Context.Current.CurrentContact.CodeContact);
        }

        [Fact]
        public void Parametres()
        {
            ParameterController parametres = new ParameterController();
            // For the files path, the context gives the test's project folder while the controller
            // returns the value stored in the table.
            Assert.Equal(Projets, Context.Current.Parameters(Parameter.ApplicationParameters.ApplicationFilesPath));
            Assert.Equal("C:\\VELMETRA", parametres.getValue(Parameter.ApplicationParameters.ApplicationFilesPath));
            Assert.Equal("", Context.Current.Parameters(Parameter.ApplicationParameters.Cle_Licence));

            Assert.Equal("https://www.transcription-vendor.example/update/", Context.Current.Parameters(Parameter.ApplicationParameters.URLServerUpdate));
            // The context keeps the value it has already read. An update to the table shows up
            // only after ClearParameters.
            parametres.Update(Parameter.ApplicationParameters.URLServerUpdate, "http://127.0.0.1/maj/");
            Assert.Equal("https://www.transcription-vendor.example/update/", Context.Current.Parameters(Parameter.ApplicationParameters.URLServerUpdate));
            Context.Current.ClearParameters();
            Assert.Equal("http://127.0.0.1/maj/", Context.Current.Parameters(Parameter.ApplicationParameters.URLServerUpdate));

            // Custom keys round-trip through insert, update and delete in the System category. The
            // seeded colour and editor keys carry their own categories.
            parametres.Insert(new Parameter("Essai", "1"));
            parametres.Update("Essai", "2");
            Assert.Equal("2", parametres.getParametersByCategory(Parameter.ParameterCategories.System).Single(p => p.Key == "Essai").Value);
            parametres.Delete("Essai");
            Assert.DoesNotContain(parametres.getParametersByCategory(Parameter.ParameterCategories.System), p => p.Key == "Essai");
            Assert.Contains(parametres.getParametersByCategory(Parameter.ParameterCategories.Color), p => p.Key == "HighScoreColor");
            Assert.Equal(Parameter.ParameterCategories.Editor, parametres.getParametersByCategory(Parameter.ParameterCategories.Editor).Single(p => p.Key == "LoopingBackgroundColor").Category);

            // Fast-forward takes the updated value 7 through its named parameter, while rewind
            // keeps 5. The two scores are compared to five decimal places, against 0.8 and 0.5.
            parametres.Update(Parameter.ParameterNames.NbSeconceAvanceRapide, "7");
            Assert.Equal(7, parametres.NbSecondes_AvanceRapide);
            Assert.Equal(5, parametres.NbSecondes_RetourRapide);
            double correct, incorrect;
            parametres.getScores(out correct, out incorrect);
            Assert.Equal(0.8, correct, 5);
            Assert.Equal(0.5, incorrect, 5);
        }

        [Fact]
        public void ProjetsEnregistrementEtPreconditions()
        {
            ProjectController projets = new ProjectController();
            Projet premier = Enregistrer(NouveauProjet("Premier"));
            // The first project saved gets reference "1". An unknown reference such as "99"
            // returns null, not an exception.
            Assert.Equal("1", premier.ReferenceP);
            Assert.Equal("Premier", projets.getProjectFromRef("1").TitreP);
            Assert.Null(projets.getProjectFromRef("99"));

            // Three title checks run in this order: a blank title, a reserved title, then a
            // duplicate. The third case shows that trailing spaces are trimmed before the
            // duplicate check, so "Premier  " collides with "Premier".
            Assert.Equal("Zone de saisie obligatoire", Assert.Throws<Exception>(() => projets.Save(NouveauProjet(" "), true)).Message);
            Assert.Equal("Ce titre de projet est déjà utilisé par le système ; veuillez saisir un autre titre", Assert.Throws<Exception>(() => projets.Save(NouveauProjet("Pas de Modèle"), true)).Message);
            Assert.Equal("Titre de projet déjà existant. Saisissez un autre titre", Assert.Throws<Exception>(() => projets.Save(NouveauProjet("Premier  "), true)).Message);
            Projet alerte = NouveauProjet("Alerte");
            // With the alert option on, the main mail address is required. The secondary one is
            // checked against the mail format only when it is neither empty nor null. A null
            // project is invalid rather than an error.
            alerte.OptionMailAlerteP = true;
            Assert.False(projets.IsProjectValide(alerte));
            Assert.Equal("Zone de saisie obligatoire", Assert.Throws<Exception>(() => projets.Save(alerte, true)).Message);
            alerte.MailAlertePrincipalP = "paul@exemple.fr";
            alerte.MailAlerteSecondaireP = "faux";
            Assert.Equal("Veuillez respecter le format suivant « xxx@xxx.xx ».", Assert.Throws<Exception>(() => projets.Save(alerte, true)).Message);
            alerte.MailAlerteSecondaireP = "";
            Assert.True(projets.IsProjectValide(alerte));
            alerte.MailAlerteSecondaireP = null;
            Assert.True(projets.IsProjectValide(alerte));
            Assert.False(projets.IsProjectValide(null));

            // With false, Save returns null when nothing it compares has changed, and the
            // reference once the description changes. The validation comment is not compared, so
            // it is written only when the third argument is true.
            Context.Current.CurrentProject = projets.getProjectFromRef("1");
            Projet copie = projets.getProjectFromRef("1");
            Assert.Null(projets.Save(copie, false));
            copie.DescriptionP = "changée";
            Assert.Equal("1", projets.Save(copie, false));
            Assert.Equal("changée", projets.getProjectFromRef("1").DescriptionP);
            copie.CommentaireValidationP = "non comparé";
            Assert.Null(projets.Save(copie, false));
            Assert.Equal("1", projets.Save(copie, false, true));
            Assert.Equal("non comparé", projets.getProjectFromRef("1").CommentaireValidationP);

            Projet second = Enregistrer(NouveauProjet("Second", AvancementProjet.FiabilisationEnCours));
            second.AvancementP = AvancementProjet.EnIdentification;
            // UpdateWithReferenceAvancement writes the state to the stored row. After it, both
            // saved projects still count as active, and one is in EnIdentification.
            projets.UpdateWithReferenceAvancement(second);
            Assert.Equal(AvancementProjet.EnIdentification, projets.getProjectFromRef(second.ReferenceP).AvancementP);
            Assert.Equal(2, projets.getActiveProjects().Count);
            Assert.Equal(1, projets.GetNbProjectByState(AvancementProjet.EnIdentification));
            // Un projet autre que le projet courant est comparé à sa propre ligne
            Projet copieSecond = projets.getProjectFromRef(second.ReferenceP);
            Assert.Null(projets.Save(copieSecond, false));
            // Clearing the current project shows the comparison does not depend on it. The changed
            // description is still detected against the stored row.
            Context.Current.CurrentProject = null;
            copieSecond.DescriptionP = "changée aussi";
            Assert.Equal(second.ReferenceP, projets.Save(copieSecond, false));
        }

        [Fact]
        public void ProjetsSuppression()
        {
            ProjectController projets = new ProjectController();
            Projet differe = Enregistrer(NouveauProjet("Différé"));
            // Delete with one argument only marks the project ASupprimer and keeps the row. That
            // is enough to drop it from the active list.
            projets.Delete(differe);
            Assert.Equal(AvancementProjet.ASupprimer, projets.getProjectFromRef(differe.ReferenceP).AvancementP);
            Assert.Empty(projets.getActiveProjects());

            Projet immediat = Enregistrer(NouveauProjet("Immédiat"));
            Fichier("i.wav", immediat.ReferenceP);
            new LocuteurController().Insert(new Locuteur { NomL = "Martin", PrenomL = "Paul", ReferenceProjetL = immediat.ReferenceP });
            File.WriteAllText(Path.Combine(DossierProjet(immediat.ReferenceP, "FichiersAudio"), "i.wav"), "");
            // With false, the project row, its audio files, its speakers and its folder under
            // Projects are removed at once.
            projets.Delete(immediat, false);
            Assert.Null(projets.getProjectFromRef(immediat.ReferenceP));
            Assert.Empty(new AudioFileController().getAudioFilesByProject(immediat));
            Assert.Empty(new LocuteurController().getLocuteursByProject(immediat));
            Assert.False(Directory.Exists(Path.Combine(Projets, "Projects", immediat.ReferenceP)));

            // The project dated 2020 is old enough to be purged. The one created now is not, so
            // the first purge removes 1 and leaves the earlier marked project plus the recent one.
            // The forced purge then removes those 2.
            Enregistrer(NouveauProjet("Ancien", AvancementProjet.ASupprimer, "01/02/2020 10:00:00"));
            Enregistrer(NouveauProjet("Récent", AvancementProjet.ASupprimer));
            Assert.Equal(1, projets.DeleteOldProjects());
            Assert.Equal(2, projets.GetNbProjectByState(AvancementProjet.ASupprimer));
            Assert.Equal(2, projets.DeleteOldProjects(true));
            Assert.Equal(0, projets.GetNbProjectByState(AvancementProjet.ASupprimer));
        }

        [Fact]
        public void ExportDeProjet()
        {
            Projet projet = Enregistrer(NouveauProjet("Export"));
            projet.AudioFiles.Add(Fichier("e.wav", projet.ReferenceP, FichierAudio.PISTE_VIRTUELLE));
            Audio.Sinus(Path.Combine(DossierProjet(projet.ReferenceP, "FichiersAudio"), "e.wav"), 16000, 1, 1);
            string transcriptions = DossierProjet(projet.ReferenceP, "FichiersTranscription");
            File.WriteAllText(Path.Combine(transcriptions, "e.xml"), Transcription);
            string zip = Path.Combine(Projets, "export.zip");
            // Export fails while the folder holds only the XML transcription, and succeeds once an
            // HTML transcription exists.
            Assert.False(new ProjectController().ExportProject(projet, zip, true));

            File.WriteAllText(Path.Combine(transcriptions, "e.html"), "<body>bonjour</body>");
            Assert.True(new ProjectController().ExportProject(projet, zip, true));
            ArrayList contenu;
            Utils.Unzip(zip, Path.Combine(Projets, "verif"), 0, out contenu);
            // The archive holds only the audio as MP3 and the HTML transcription, both named with
            // a 0 in front of the audio file's base name.
            Assert.Equal(new[] { "0e.mp3", "0e.html" }, contenu.Cast<string>().Select(Path.GetFileName));
        }

        [Fact]
        public void FichiersAudio()
        {
            AudioFileController fichiers = new AudioFileController();
            Projet projet = new Projet { ReferenceP = "5" };
            // Files a.wav and b.wav belong to project 5 and c.wav to project 6. Only a.wav starts
            // as TranscriptionTerminee.
            FichierAudio b = Fichier("b.wav", "5");
            Fichier("a.wav", "5", 2, AvancementFichierAudio.TranscriptionTerminee);
            Fichier("c.wav", "6");
            // The project's list has a.wav before b.wav and leaves out project 6.
            Assert.Equal(new[] { "a.wav", "b.wav" }, fichiers.getAudioFilesByProject(projet).Select(f => f.NomFA));
            Assert.Equal("R-b.wav", fichiers.getAudioFilesByProject(projet)[1].ReferenceFA);
            Assert.Equal(3, fichiers.getAudioFiles().Count);
            // The running-files query spans all projects and leaves out a.wav, the one already
            // finished.
            Assert.Equal(new[] { "b.wav", "c.wav" }, fichiers.SelectCurrentRunningFiles().Select(f => f.NomFA));

            b.NiveauVolumeFA = 0.25f;
            b.AvancementFA = AvancementFichierAudio.TranscriptionTerminee;
            b.IdJobFA = "J1";
            b.NumeroPiste = FichierAudio.PISTE_VIRTUELLE;
            b.InclureBondeSon = true;
            b.TraitementAnnule = true;
            // Each update call writes its own column of the same row. UpdateTraitementEnErreur is
            // given 1, and the flag reads back true.
            fichiers.UpdateVolumeLevel(b);
            fichiers.UpdateProgress(b);
            fichiers.UpdateIdJob(b);
            fichiers.UpdateNumeroDePiste(b);
            fichiers.UpdateInclureBondeSon(b);
            fichiers.UpdateTraitementEnErreur(b, 1);
            FichierAudio lu = fichiers.getAudioFilesByProject(projet).Single(f => f.NomFA == "b.wav");
            Assert.Equal(0.25f, lu.NiveauVolumeFA);
            Assert.Equal(AvancementFichierAudio.TranscriptionTerminee, lu.AvancementFA);
            Assert.Equal("J1", lu.IdJobFA);
            Assert.Equal(FichierAudio.PISTE_VIRTUELLE, lu.NumeroPiste);
            Assert.True(lu.InclureBondeSon && lu.TraitementAnnule && lu.TraitementEnErreur);
            // Every AvancementFichierAudio value must survive a write and a read through
            // UpdateProgress.
            foreach (AvancementFichierAudio avancement in Enum.GetValues(typeof(AvancementFichierAudio)))
            {
                b.AvancementFA = avancement;
                fichiers.UpdateProgress(b);
                Assert.Equal(avancement, fichiers.getAudioFiles().Single(f => f.NomFA == "b.wav").AvancementFA);
            }

            // Files can be deleted by object, by name, or for a whole project. Removing project
            // 6's file leaves the table empty.
            fichiers.Delete(b);
            fichiers.Delete("a.wav");
            Assert.Empty(fichiers.getAudioFilesByProject(projet));
            fichiers.DeleteByProject(new Projet { ReferenceP = "6" });
            Assert.Empty(fichiers.getAudioFiles());
        }

        [Fact]
        public void Locuteurs()
        {
            LocuteurController locuteurs = new LocuteurController();
            Projet modele = Enregistrer(NouveauProjet("Modèle"));
            Locuteur anne = new Locuteur { NomL = "Durand", PrenomL = "Anne", CiviliteL = Locuteur.Civilites.Madame, ReferenceProjetL = modele.ReferenceP };
            locuteurs.Insert(anne);
            // The reserved NEW name and a blank first name are both rejected with their own
            // messages.
            Assert.Equal("\"Nouveau\" est un nom réservé au système", Assert.Throws<Exception>(() => locuteurs.Insert(new Locuteur { NomL = Locuteur.NEW, PrenomL = "x" })).Message);
            Assert.Equal("Les nom et prénom du locuteur sont obligatoires", Assert.Throws<Exception>(() => locuteurs.Insert(new Locuteur { NomL = "Durand", PrenomL = " " })).Message);
            anne.PrenomL = "";
            // Update looks up the row by the previous name and first name passed after the object.
            // An empty new first name is rejected before anything is written.
            Assert.Throws<Exception>(() => locuteurs.Update(anne, "Durand", "Anne"));
            anne.PrenomL = "Anne-Marie";
            locuteurs.Update(anne, "Durand", "Anne");
            anne.NombreIntervention = 4;
            locuteurs.UpdateNbIntervention(anne);
            Locuteur lu = locuteurs.getLocuteursByProject(modele).Single();
            Assert.Equal("Anne-Marie", lu.PrenomL);
            Assert.Equal(4, lu.NombreIntervention);

            Fichier("m.wav", modele.ReferenceP, FichierAudio.PISTE_VIRTUELLE);
            File.WriteAllText(Path.Combine(DossierProjet(modele.ReferenceP, "FichiersTranscription"), "m.xml"), Transcription);
            // Copying from the model project to "9" carries over the speaker entered by hand. It
            // also adds the two speakers from the model's transcription m.xml, which belongs to
            // its virtual-track file m.wav. That makes 3 in all.
            locuteurs.CopyLocuteurs(modele.ReferenceP, "9");
            List<Locuteur> copies = locuteurs.getLocuteursByProject(new Projet { ReferenceP = "9" });
            Assert.Equal(3, copies.Count);
            Assert.False(copies.Single(l => l.NomL == "Durand").EstLocuteurSrap);
            // Speakers taken from the transcription keep their Speaker id as both their assigned
            // and original name, and are flagged as coming from it. The name, function and
            // civility come from the Speaker attributes.
            Locuteur s1 = copies.Single(l => l.NomAffecteSrap == "S1");
            Assert.True(s1.EstLocuteurSrap);
            Assert.Equal("Martin", s1.NomL);
            Assert.Equal("S1", s1.NomOriginelSrap);
            Locuteur s2 = copies.Single(l => l.NomAffecteSrap == "S2");
            Assert.Equal("Présidente", s2.FonctionL);
            Assert.Equal(Locuteur.Civilites.Madame, s2.CiviliteL);

            // Deleting the speaker entered by hand leaves the two taken from the transcription.
            // DeleteByProject then clears the rest.
            locuteurs.Delete(copies.Single(l => l.NomL == "Durand"));
            Assert.Equal(2, locuteurs.getLocuteursByProject(new Projet { ReferenceP = "9" }).Count);
            locuteurs.DeleteByProject(new Projet { ReferenceP = "9" });
            Assert.Empty(locuteurs.getLocuteursByProject(new Projet { ReferenceP = "9" }));
        }

        [Fact]
        public void SystemeConnexionEtDroits()
        {
            // Both checks return null on success and a message on failure.
            Assert.Null(new SystemController().TestConnexion());
            Assert.Null(new SystemController().TestDirectoryRights());
            // Parameters are cleared so the rewritten dbconfig.xml path is read again. That path
            // points at a missing folder.
            Context.Current.ClearParameters();
            string dbconfig = File.ReadAllText(Path.Combine(Dossier, "dbconfig.xml"));
            File.WriteAllText(Path.Combine(Dossier, "dbconfig.xml"), dbconfig.Replace(Projets, Path.Combine(Projets, "absent")));
            Assert.StartsWith("Erreur d'écriture dans le répertoire", new SystemController().TestDirectoryRights());
            DataBase suppression = new DataBase();
            suppression.InitializeQuery("DROP TABLE [Parametres]");
            suppression.ExecuteNonQuery();
            // Once the parameter table is dropped, the connection check reports an insert error
            // instead of null.
            Assert.Contains("Erreur dans l'insertion d'une donnée", new SystemController().TestConnexion());
        }

        [Fact]
        public void MiseAJourDeLaBase()
        {
            string ancien = Environment.CurrentDirectory;
            // The upgrade scripts and UpdateDB.log are looked up in and written to the working
            // directory, so it is moved to a temporary folder and restored in finally.
            Environment.CurrentDirectory = DossierTemporaire();
            try
            {
                File.WriteAllText("updatedb_2.2.0.0.sql", "CREATE TABLE [Extra] (x int)\nSQLEND\nUPDATE [Parametres] SET paramValue='2.3.0.0' WHERE paramKey='DbVersion'\nSQLEND\n");
                File.WriteAllText("updatedb_2.3.0.0.sql", "INSERT INTO [Parametres] (paramKey, paramValue, paramCategory) VALUES ('Passage', '1', 'System')SQLEND\nUPDATE [Inconnue] SET x=1\nSQLEND\nINSERT INTO [Parametres] (paramKey, paramValue, paramCategory) VALUES ('Apres', '1', 'System')SQLEND");
                new SystemController().VerifDatabaseVersion();
                Parametres_Access parametres = new Parametres_Access();
                Assert.Equal("2.3.0.0", parametres.SelectValueFromKey(Parameter.ParameterNames.DbVersion));
                Assert.Single(parametres.selectParamsByCategory(Parameter.ParameterCategories.System), p => p.Key == "Passage");
                Assert.DoesNotContain(parametres.selectParamsByCategory(Parameter.ParameterCategories.System), p => p.Key == "Apres");
                Assert.Contains("ERROR", File.ReadAllText("UpdateDB.log"));
                DataBase extra = new DataBase();
                extra.InitializeQuery("SELECT COUNT(*) FROM [Extra]");
                Assert.Equal(0, extra.ExecuteScalar());
            }
            finally
            {
                Environment.CurrentDirectory = ancien;
            }
        }

        [Fact]
        public void MigrationDeLAncienneBase()
        {
            // Path.Combine returns the second argument alone when it is rooted. Otherwise it
            // places that path under Dossier.
            string ancienneBase = Path.Combine(Dossier, "C:\\VELMETRA\\Parametrage\\VELMETRA_DataBase.accdb");
            File.Delete(ancienneBase);
            using (Microsoft.Data.Sqlite.SqliteConnection con = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + ancienneBase))
            {
                con.Open();
                Microsoft.Data.Sqlite.SqliteCommand cmd = con.CreateCommand();
                cmd.CommandText = "CREATE TABLE PARAMETRES (paramKey, paramValue, paramCategory); INSERT INTO PARAMETRES VALUES ('DbVersion', '2.1.0.1', 'System'), ('MinWidth', '800', 'ValueParameters'), ('TempPath', 'x', 'System');"
                    + "CREATE TABLE Contact (CodeContact, Nom, Prenom, PosteTravail); INSERT INTO Contact VALUES ('C9', 'D''Arc', 'Jeanne', 'P9');"
                    + "CREATE TABLE FichierAudio (x); CREATE TABLE FichierTranscription (Nom, ReferenceProjet, IdJob, Avancement, Final); INSERT INTO FichierTranscription VALUES ('t.xml', '1', 'J1', 'Fini', NULL); CREATE TABLE Fusion (x); CREATE TABLE Locuteur (x); CREATE TABLE Projet (x);";
                cmd.ExecuteNonQuery();
            }
            DataBase nouvelle = new DataBase();
            // The new parameter table is recreated empty, so the migration fills it from the old
            // file.
            nouvelle.InitializeQuery("DROP TABLE [Parametres]");
            nouvelle.ExecuteNonQuery();
            nouvelle.InitializeQuery("CREATE TABLE [Parametres] (paramKey nvarchar(255), paramValue nvarchar(255), paramCategory nvarchar(255))");
            nouvelle.ExecuteNonQuery();
            try
            {
                new SystemController().VerifDatabaseVersion();
                Parametres_Access parametres = new Parametres_Access();
                Assert.Equal("2.2.0.0", parametres.SelectValueFromKey(Parameter.ParameterNames.DbVersion));
                Assert.Equal("Largeur minimum de l'écran", parametres.selectParamsByCategory(Parameter.ParameterCategories.ValueParameters).Single(p => p.Key == "MinWidth").DisplayName);
                Assert.Equal("C:\\VELMETRA", parametres.SelectValueFromKey(Parameter.ApplicationParameters.ApplicationFilesPath));
                Assert.DoesNotContain(parametres.selectParamsByCategory(Parameter.ParameterCategories.System), p => p.Key == "TempPath");
                Assert.Equal("D'Arc", new ContactController().getContact().Nom);
                nouvelle.InitializeQuery("SELECT COUNT(*) FROM [FichierTranscription] WHERE Final IS NULL AND Nom='t.xml'");
                Assert.Equal(1, Convert.ToInt32(nouvelle.ExecuteScalar()));
            }
            finally
            {
                File.Delete(ancienneBase);
            }
        }

        [Fact]
        public void TacheDeFond()
        {
            using (ServeurMiseAJour serveur = new ServeurMiseAJour())
            {
                new ParameterController().Update(Parameter.ApplicationParameters.URLServerUpdate, serveur.Adresse);
                // The setup gives the worker a temporary file, an active project with a WAV and an
                // MP3 file, and a project from 2020 marked for deletion.
                Directory.CreateDirectory(Path.Combine(Projets, "TEMP"));
                File.WriteAllText(Path.Combine(Projets, "TEMP", "vieux.tmp"), "");
                Projet actif = Enregistrer(NouveauProjet("Actif"));
                Fichier("q.wav", actif.ReferenceP);
                File.WriteAllText(Path.Combine(DossierProjet(actif.ReferenceP, "FichiersAudio"), "q.wav"), "");
                Fichier("p.mp3", actif.ReferenceP);
                File.WriteAllText(Path.Combine(DossierProjet(actif.ReferenceP, "FichiersAudio"), "p.mp3"), "");
                // Removing trace.log first means the log read at the end holds only this run's
                // lines.
                File.Delete("trace.log");
                Enregistrer(NouveauProjet("Ancien", AvancementProjet.ASupprimer, "01/02/2020 10:00:00"));
                // Setting an empty project list lets the loop below see the worker refill it. The
                // loop polls up to 100 times every 100 ms, about 10 seconds.
                Context.Current.ProjectList = new List<Projet>();

                new SystemController().BackgroundWorker();
                for (int i = 0; i < 100 && Context.Current.ProjectList.Count == 0; i++)
                    Thread.Sleep(100);
                // The worker only lists the active project. It also empties TEMP, purges the old
                // marked project and leaves the queue empty. Both audio files are refused by the
                // licence, which is written to trace.log.
                Assert.Equal(new[] { "Actif" }, Context.Current.ProjectList.Select(p => p.TitreP));
                Assert.Empty(Directory.GetFiles(Path.Combine(Projets, "TEMP")));
                Assert.Equal(0, new ProjectController().GetNbProjectByState(AvancementProjet.ASupprimer));
                Assert.Equal(0, Context.Current.NbQueueFile);
                string trace = File.ReadAllText("trace.log");
                Assert.Contains("p.mp3 : " + Licence.MESSAGE_REFUS, trace);
                Assert.Contains("q.wav : " + Licence.MESSAGE_REFUS, trace);
            }
        }

        [Fact]
        public void ContexteProjetCourantEtFileAttente()
        {
            new ContactController().Insert(new Contact { CodeContact = "C1", Nom = "Martin", Prenom = "Paul", PosteTravail = "P1" });
            // The private static _Instance field of SRAP is cleared through reflection before the
            // new context is built.
            typeof(SRAP).GetField("_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            NouveauContexte();
            Projet projet = Enregistrer(NouveauProjet("Courant"));
            FichierAudio fusion = Fichier("f.wav", projet.ReferenceP, FichierAudio.PISTE_VIRTUELLE);
            new LocuteurController().Insert(new Locuteur { NomL = "Martin", PrenomL = "Paul", ReferenceProjetL = projet.ReferenceP });
            // Loading the current project brings its speakers. The virtual-track file becomes the
            // fusion file, and the context's project and audio lists hold one entry each.
            Context.Current.CurrentProject = new ProjectController().getProjectFromRef(projet.ReferenceP);
            Assert.Single(Context.Current.CurrentProject.AllLocuteurs);
            Assert.Equal("f.wav", Context.Current.CurrentProject.FusionFile.NomFA);
            Assert.Equal(new[] { "Courant" }, Context.Current.ProjectList.Select(p => p.TitreP));
            Assert.Single(Context.Current.AudioFileList);
            Assert.Equal("C1", Context.Current.CurrentContact.CodeContact);
            Assert.NotNull(Context.Current.CurrentLicence);

            bool jeton;
            // With no valid licence, GetToken returns the refusal message and no token. QueueFile
            // reports the same message and adds nothing.
            Assert.Equal(Licence.MESSAGE_REFUS, Context.Current.GetToken(out jeton));
            Assert.False(jeton);
            string audio = Path.Combine(DossierProjet(projet.ReferenceP, "FichiersAudio"), "f.wav");
            File.WriteAllText(audio, "");
            string erreur;
            Context.Current.QueueFile(audio, projet.ReferenceP, Path.ChangeExtension(audio, ".xml"), "", "Courant", false, out erreur);
            Assert.Equal(Licence.MESSAGE_REFUS, erreur);
            Assert.Equal(0, Context.Current.NbQueueFile);
            Context.Current.UnqueueFile(fusion);

            // updateAvancement and AddIDJobToFichierAudio return the changed file and also update
            // the current project's file list in memory. An unknown file name returns null.
            Assert.Equal(AvancementFichierAudio.TranscriptionTerminee, Context.Current.updateAvancement("f.wav", AvancementFichierAudio.TranscriptionTerminee).AvancementFA);
            Assert.Equal(AvancementFichierAudio.TranscriptionTerminee, Context.Current.CurrentProject.AudioFiles[0].AvancementFA);
            Assert.Equal("J9", Context.Current.AddIDJobToFichierAudio("f.wav", "J9").IdJobFA);
            Assert.Equal("J9", Context.Current.CurrentProject.AudioFiles[0].IdJobFA);
            Assert.Null(Context.Current.updateAvancement("absent.wav", AvancementFichierAudio.TranscriptionTerminee));

            // With no transcription file, progress reports that nothing is running. Once f.xml
            // exists, progress reaches 100 and becomes the current transcription path.
            Assert.Equal("Aucun traitement en cours", Context.Current.getAvancement(Context.Current.CurrentProject).Message);
            string transcription = Path.Combine(DossierProjet(projet.ReferenceP, "FichiersTranscription"), "f.xml");
            File.WriteAllText(transcription, Transcription);
            Assert.Equal(100f, Context.Current.getAvancement(Context.Current.CurrentProject).Pourcentage);
            Assert.Equal(transcription, Context.Current.CurrentTranscriptionPath);

            List<string> messages = new List<string>();
            // Events may arrive on another thread, so the list is locked. The handler is removed
            // in finally because SRAP.Instance outlives the test.
            FTP.AvancementEventHandler recu = (sender, e) => { lock (messages) messages.Add(e.Categorie + ":" + e.Message); };
            SRAP.Instance.AvancementChanged += recu;
            try
            {
                Context.Current.sendUserTranscription(Path.Combine(Projets, "absent.html"), projet.ReferenceP);
                Context.Current.sendUserTranscription(transcription, projet.ReferenceP);
                // The two calls together must give exactly one licence error message, waited for
                // up to 50 times every 100 ms.
                for (int i = 0; i < 50 && messages.Count == 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(new[] { "ERROR:Pb licence" }, messages);
            }
            finally
            {
                SRAP.Instance.AvancementChanged -= recu;
            }
        }

        [Fact]
        public void AncienneTranscriptionRenommee()
        {
            Projet projet = Enregistrer(NouveauProjet("Ancienne"));
            Fichier("piste.wav", projet.ReferenceP);
            Context.Current.CurrentProject = new ProjectController().getProjectFromRef(projet.ReferenceP);
            // A null file and a project with no transcription both give an empty path, not null.
            Assert.Equal("", Context.Current.getTranscriptionPath(null));
            Assert.Equal("", Context.Current.CurrentTranscriptionPath);
            string transcriptions = DossierProjet(projet.ReferenceP, "FichiersTranscription");
            // Reading CurrentTranscriptionPath renames the file named after the project reference
            // to the audio file's name with .xml. It also moves that audio file to the virtual
            // track.
            File.WriteAllText(Path.Combine(transcriptions, projet.ReferenceP + "_ancienne.xml"), Transcription);

            Assert.Equal(Path.Combine(transcriptions, "piste.xml"), Context.Current.CurrentTranscriptionPath);
            Assert.False(File.Exists(Path.Combine(transcriptions, projet.ReferenceP + "_ancienne.xml")));
            Assert.Equal(FichierAudio.PISTE_VIRTUELLE, new AudioFileController().getAudioFilesByProject(projet)[0].NumeroPiste);

            // La transcription d'un autre projet que le projet courant
            Projet autre = Enregistrer(NouveauProjet("Autre"));
            Fichier("autre.wav", autre.ReferenceP);
            string autres = DossierProjet(autre.ReferenceP, "FichiersTranscription");
            File.WriteAllText(Path.Combine(autres, autre.ReferenceP + "_ancienne.xml"), Transcription.Replace("Martin", "Durand"));
            // For a project that is not current, reading its speakers by reference does the same
            // rename and takes the S1 name from the renamed file.
            Assert.Equal("Durand", new LocuteurController().getLocuteursByProject(autre.ReferenceP).Single(l => l.CodeSrap == "S1").Nom);
            Assert.True(File.Exists(Path.Combine(autres, "autre.xml")));
        }

        [Fact]
        public void ConnexionInternetEtServeurDeMiseAJour()
        {
            // With the default URL, only the host name is returned, without scheme or path.
            Assert.Equal("www.transcription-vendor.example", Context.GetUpdateServer());
            using (ServeurMiseAJour serveur = new ServeurMiseAJour())
            {
                new ParameterController().Update(Parameter.ApplicationParameters.URLServerUpdate, serveur.Adresse + "maj/");
                NouveauContexte();
                Assert.Equal(serveur.Adresse.Substring(7).TrimEnd('/'), Context.GetUpdateServer());
                string message;
                Assert.True(Context.Current.isInternetConnected(out message));
                Assert.Null(message);
            }
            // Once the local server is disposed, a fresh context finds no connection and fills the
            // error message.
            NouveauContexte();
            string erreur;
            Assert.False(Context.Current.isInternetConnected(out erreur));
            Assert.NotNull(erreur);
        }
    }
}
