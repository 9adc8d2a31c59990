/*
 * Integration tests for the PrilaDor data-access classes, run against the database that the
 * AvecBase base class prepares. Parameters, the single contact, projects, audio files and speakers
 * are each inserted, read back, updated and deleted, and values containing apostrophes check that
 * quoting survives the round trip. The numbering asserts on the first inserts assume the tables
 * start empty in each test. The last test calls DataBase directly and deletes the database file,
 * checking the errors ExecuteNonQuery raises.
 */
using System;
using System.Linq;
using PridaTec;
using PrilaDor;
using Xunit;

namespace BackEnd.Tests
{
    public class PrilaDorTests : AvecBase
    {
        [Fact]
        public void Parametres_ValeursCategoriesEtScores()
        {
            Parametres_Access acces = new Parametres_Access();
            // The seeded DbVersion parameter is read by key, not by category.
            Assert.Equal("2.2.0.0", acces.SelectValueFromKey(Parameter.ParameterNames.DbVersion));

            // Both key and value contain apostrophes. A parameter built from a key and value alone
            // is expected in the System category, which is where the following selects look.
            acces.insert(new Parameter("Cle'Test", "valeur 'citée'"));
            Assert.Contains(acces.selectParamsByCategory(Parameter.ParameterCategories.System), p => p.Key == "Cle'Test" && p.Value == "valeur 'citée'");
            acces.update("Cle'Test", "2");
            Assert.Equal("2", acces.selectParamsByCategory(Parameter.ParameterCategories.System).Single(p => p.Key == "Cle'Test").Value);
            acces.delete("Cle'Test");
            Assert.DoesNotContain(acces.selectParamsByCategory(Parameter.ParameterCategories.System), p => p.Key == "Cle'Test");

            // Seeded entries of other categories carry a display name and their own category.
            Parameter largeur = acces.selectParamsByCategory(Parameter.ParameterCategories.ValueParameters).Single(p => p.Key == "MinWidth");
            Assert.Equal("Largeur minimum de l'écran", largeur.DisplayName);
            Assert.Equal(Parameter.ParameterCategories.ValueParameters, largeur.Category);

            // The score is stored as text with a comma decimal separator, and getScores reads it
            // back as 0.9. The incorrect score keeps its seeded 0.5.
            acces.update(Parameter.ParameterNames.ScoreCorrect, "0,9");
            double correct, incorrect;
            acces.getScores(out correct, out incorrect);
            Assert.Equal(0.9, correct, 5);
            Assert.Equal(0.5, incorrect, 5);
        }

        [Fact]
        public void Contact_InsertRemplaceLeContact()
        {
            // No contact exists at first, so null is returned. After two inserts only the second
            // contact is read back, so Insert replaces rather than adds.
            Contact_Access acces = new Contact_Access();
            Assert.Null(acces.SelectUnElement());
            acces.Insert("C1", "Martin", "Paul", "P1");
            acces.Insert("C2", "D'Arc", "Jeanne", "P2");
            Contact contact = acces.SelectUnElement();
            Assert.Equal("C2", contact.CodeContact);
            Assert.Equal("D'Arc", contact.Nom);
            Assert.Equal("P2", contact.PosteTravail);
        }

        /// <summary>
        /// Fills every field the insert writes. The project is secured with the alert option on,
        /// and EstModeleP is left false.
        /// </summary>
        private static Projet NouveauProjet(string titre)
        {
            return new Projet { TitreP = titre, DateCreationP = "01/02/2020 10:00:00", DateModificationP = "01/02/2020 10:00:00", AvancementP = AvancementProjet.CollecteBandesEnAttente, DureeAvantArchivageP = 30, EstSecuriseP = true, OptionMailAlerteP = true, MailAlertePrincipalP = "a@b.fr" };
        }

        [Fact]
        public void Projet_InsertSelectUpdateDelete()
        {
            Projet_Access acces = new Projet_Access();
            // Insert returns the new reference as text, counting from 1.
            Assert.Equal("1", acces.Insert(NouveauProjet("Premier 'projet'")));
            Assert.Equal("2", acces.Insert(NouveauProjet("Second")));

            Projet lu = acces.SelectProject("1").Single();
            Assert.Equal("Premier 'projet'", lu.TitreP);
            Assert.True(lu.EstSecuriseP);
            Assert.True(lu.OptionMailAlerteP);
            Assert.False(lu.EstModeleP);
            Assert.Equal(30, lu.DureeAvantArchivageP);
            Assert.Equal("01/02/2020 10:00:00", lu.DateCreationP);
            // The reading position was never set, and it reads back as 0.
            Assert.Equal(0.0, lu.DernierePositionLecture);

            // A cutoff later than the creation date finds project 1 in that state; an earlier
            // cutoff finds nothing.
            Assert.Single(acces.SelectByDateMaxAndState(new DateTime(2021, 1, 1), AvancementProjet.CollecteBandesEnAttente), p => p.ReferenceP == "1");
            Assert.Empty(acces.SelectByDateMaxAndState(new DateTime(2019, 1, 1), AvancementProjet.CollecteBandesEnAttente));

            lu.EstSecuriseP = false;
            lu.EstModeleP = true;
            lu.DernierePositionLecture = 12.5;
            lu.AvancementP = AvancementProjet.FiabilisationEnCours;
            // Update persists the booleans, the fractional reading position and the new state, as
            // the reread confirms.
            acces.Update(lu);
            lu = acces.SelectProject("1").Single();
            Assert.False(lu.EstSecuriseP);
            Assert.True(lu.EstModeleP);
            Assert.Equal(12.5, lu.DernierePositionLecture);
            Assert.Equal(AvancementProjet.FiabilisationEnCours, lu.AvancementP);
            Assert.Empty(acces.SelectByDateMaxAndState(new DateTime(2021, 1, 1), AvancementProjet.FiabilisationEnCours));

            // The state is passed as the enum name in text. Project 2 marked ASupprimer drops out
            // of SelectActives, leaving project 1 only.
            acces.UpdateWithReferenceAvancement(AvancementProjet.ASupprimer.ToString(), "2");
            Assert.Equal(new[] { "1" }, acces.SelectActives().Select(p => p.ReferenceP));
            acces.Delete("1");
            Assert.Empty(acces.SelectProject("1"));
        }

        [Fact]
        public void FichierAudio_InsertSelectUpdateDelete()
        {
            FichierAudio_Access acces = new FichierAudio_Access();
            // By the asserts on b, the two flags after the volume are cancelled then in-error.
            // They are followed by the track number, the include flag, the project reference and
            // the original path. c belongs to project "8".
            acces.InsertFichierAudio("REF", "b.wav", AvancementFichierAudio.TransfertFTPEnCours.ToString(), "", 0.75f, false, true, FichierAudio.PISTE_VIRTUELLE, true, "7", "C:\\orig'inal.mp3");
            acces.InsertFichierAudio("REF", "a.wav", AvancementFichierAudio.TranscriptionTerminee.ToString(), "", 1f, false, false, 2, false, "7", "");
            acces.InsertFichierAudio("REF", "c.wav", AvancementFichierAudio.TransferFTPEnAttente.ToString(), "", 1f, false, false, 1, false, "8", "");

            AudioFiles fichiers = acces.SelectByProject(new Projet { ReferenceP = "7" });
            // a.wav comes before b.wav although b.wav was inserted first. SelectByProject filters
            // on ReferenceP.
            Assert.Equal(new[] { "a.wav", "b.wav" }, fichiers.Select(f => f.NomFA));
            FichierAudio b = fichiers[1];
            Assert.Equal(0.75f, b.NiveauVolumeFA);
            // PISTE_VIRTUELLE is stored and read back as -1.
            Assert.Equal(-1, b.NumeroPiste);
            Assert.True(b.TraitementEnErreur);
            Assert.False(b.TraitementAnnule);
            Assert.True(b.InclureBondeSon);
            Assert.Equal("C:\\orig'inal.mp3", b.FichierOriginal);
            Assert.Equal(AvancementFichierAudio.TransfertFTPEnCours, b.AvancementFA);
            Assert.Equal(3, acces.SelectAll().Count);
            // Only the two files in FTP transfer states come back, across projects; the finished
            // a.wav does not.
            Assert.Equal(new[] { "b.wav", "c.wav" }, acces.SelectCurrentRunningFiles().Select(f => f.NomFA));

            acces.UpdateProgress(AvancementFichierAudio.TranscriptionEnCours.ToString(), "a.wav");
            // The error flag is passed as an int and read back as true. UpdateInclureBondeSon sets
            // both the include and the cancelled flags, as the asserts below show.
            acces.UpdateTraitementEnErreur(1, "a.wav");
            acces.UpdateIdJob("JOB-1", "a.wav");
            acces.updateNiveauVolume(0.5f, "a.wav");
            acces.updateNumeroDePiste(FichierAudio.PISTE_VIRTUELLE, "a.wav");
            acces.UpdateInclureBondeSon(true, true, "a.wav");
            // a.wav is still first after its track became virtual.
            FichierAudio a = acces.SelectByProject(new Projet { ReferenceP = "7" })[0];
            Assert.Equal(AvancementFichierAudio.TranscriptionEnCours, a.AvancementFA);
            Assert.True(a.TraitementEnErreur);
            Assert.Equal("JOB-1", a.IdJobFA);
            Assert.Equal(0.5f, a.NiveauVolumeFA);
            Assert.Equal(-1, a.NumeroPiste);
            Assert.True(a.InclureBondeSon && a.TraitementAnnule);

            acces.Delete("a.wav");
            Assert.Single(acces.SelectByProject(new Projet { ReferenceP = "7" }));
            // DeleteRef removes project 7's remaining row and leaves project 8's file alone.
            acces.DeleteRef("7");
            Assert.Empty(acces.SelectByProject(new Projet { ReferenceP = "7" }));
            Assert.Single(acces.SelectAll());
        }

        [Fact]
        public void Locuteur_InsertCopyUpdateDelete()
        {
            Locuteur_Access acces = new Locuteur_Access();
            acces.Insert(new Locuteur { NomL = "D'Arc", PrenomL = "Jeanne", CiviliteL = Locuteur.Civilites.Madame, ReferenceProjetL = "1", NombreIntervention = 3 });
            // An automatic speaker with empty names; the first speaker leaves EstLocuteurSrap at
            // its false default.
            acces.Insert(new Locuteur { NomL = "", PrenomL = "", ReferenceProjetL = "1", EstLocuteurSrap = true, NomOriginelSrap = "S1", NomAffecteSrap = "S1" });
            Locuteur jeanne = acces.SelectByProject(new Projet { ReferenceP = "1" }).Single(l => l.NomL == "D'Arc");
            Assert.Equal(Locuteur.Civilites.Madame, jeanne.CiviliteL);
            Assert.Equal(3, jeanne.NombreIntervention);
            Assert.False(jeanne.EstLocuteurSrap);
            Assert.True(acces.SelectByProject(new Projet { ReferenceP = "1" }).Single(l => l.NomL == "").EstLocuteurSrap);

            // CopyLocuteurs duplicates every speaker of project 1 into project 2, with the
            // intervention count reset to 0.
            acces.CopyLocuteurs("1", "2");
            Locuteur copie = acces.SelectByProject(new Projet { ReferenceP = "2" }).Single(l => l.NomL == "D'Arc");
            Assert.Equal(0, copie.NombreIntervention);
            Assert.False(copie.EstLocuteurSrap);
            Assert.Equal(2, acces.SelectByProject(new Projet { ReferenceP = "2" }).Count);

            copie.PrenomL = "Jeanne-Marie";
            copie.FonctionL = "Présidente";
            // Update finds the row by the old name and first name passed separately, so the first
            // name itself can change. UpdateNbIntervention must then use the new first name and
            // the project.
            acces.Update(copie, "D'Arc", "Jeanne");
            acces.UpdateNbIntervention(5, "D'Arc", "Jeanne-Marie", "2");
            copie = acces.SelectByProject(new Projet { ReferenceP = "2" }).Single(l => l.NomL == "D'Arc");
            Assert.Equal("Présidente", copie.FonctionL);
            Assert.Equal(5, copie.NombreIntervention);

            acces.Delete("2", "D'Arc", "Jeanne-Marie");
            Assert.Single(acces.SelectByProject(new Projet { ReferenceP = "2" }));
            // DeleteByProject clears project 1 and leaves the copy in project 2.
            acces.DeleteByProject("1");
            Assert.Empty(acces.SelectByProject(new Projet { ReferenceP = "1" }));
        }

        [Fact]
        public void ExecuteNonQuery_Erreurs()
        {
            // Empty SQL text raises a plain Exception with a fixed message, and an unknown table
            // raises some exception. Once the database file in Dossier is deleted, a
            // FileNotFoundException is raised instead of a new database being created.
            DataBase db = new DataBase();
            db.InitializeQuery("");
            Assert.Equal("CommandSQL non reconnue par VELMETRA", Assert.Throws<Exception>(() => db.ExecuteNonQuery()).Message);
            db.InitializeQuery("UPDATE [Inconnue] SET x=1");
            Assert.ThrowsAny<Exception>(() => db.ExecuteNonQuery());
            System.IO.File.Delete(System.IO.Path.Combine(Dossier, "VELMETRA.db"));
            db.InitializeQuery("DELETE FROM [Contact]");
            Assert.Throws<System.IO.FileNotFoundException>(() => db.ExecuteNonQuery());
        }
    }
}
