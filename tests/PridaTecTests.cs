/*
 * Unit tests for the PridaTec model classes that need no database. They cover how a project's
 * fusion audio file drives the transcription path, including decryption for a secured project.
 * They also cover how the progress enum maps to phase labels and the validated flag, the error
 * messages for the alert e-mail fields, speaker naming and sorting, civility conversions, and XML
 * well-formedness and schema checks. Tests that touch files write into a directory from
 * AvecBase.DossierTemporaire().
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PridaTec;
using Xunit;

namespace BackEnd.Tests
{
    public class PridaTecTests
    {
        /// <summary>
        /// Builds a project with reference "1" holding one ordinary track and one entry marked with
        /// FichierAudio.PISTE_VIRTUELLE. The tests expect FusionFile to return the marked entry, so
        /// the name passed in decides which transcription file is looked up.
        /// </summary>
        private static Projet ProjetAvecFusion(string nom)
        {
            Projet projet = new Projet { ReferenceP = "1" };
            projet.AudioFiles.Add(new FichierAudio { NomFA = "piste.wav", NumeroPiste = 1 });
            projet.AudioFiles.Add(new FichierAudio { NomFA = nom, NumeroPiste = FichierAudio.PISTE_VIRTUELLE });
            return projet;
        }

        [Fact]
        public void FusionEtCheminDeTranscription()
        {
            // With no audio files at all, FusionFile is null rather than throwing.
            Assert.Null(new Projet().FusionFile);
            Projet projet = ProjetAvecFusion("Entretien.WAV");
            Assert.Equal("Entretien.WAV", projet.FusionFile.NomFA);
            // AudioFiles.Contains is called with a file name, not a FichierAudio.
            Assert.True(projet.AudioFiles.Contains("piste.wav"));
            Assert.False(projet.AudioFiles.Contains("autre.wav"));

            string dossier = AvecBase.DossierTemporaire();
            // With nothing on disk the result is the empty string, not null. The lookup replaces
            // the fusion file's extension, so "Entretien.WAV" is searched as "Entretien.xml"
            // whatever the case of the audio extension.
            Assert.Equal("", projet.getTranscriptionPath(dossier));
            File.WriteAllText(Path.Combine(dossier, "Entretien.xml"), "<Trans/>");
            Assert.Equal(Path.Combine(dossier, "Entretien.xml"), projet.getTranscriptionPath(dossier));
            // Once an .html sits beside the .xml, the .html path is returned instead.
            File.WriteAllText(Path.Combine(dossier, "Entretien.html"), "<body></body>");
            Assert.Equal(Path.Combine(dossier, "Entretien.html"), projet.getTranscriptionPath(dossier));
        }

        [Fact]
        public void TranscriptionChiffreeDUnProjetSecurise()
        {
            // Key files are named after the project reference "1" used by ProjetAvecFusion. The
            // XML is encrypted to "Entretien.ENC" and the plain copy removed, so only the
            // encrypted form exists when the lookup runs.
            string dossier = AvecBase.DossierTemporaire();
            Crypto.Crypto.generatesKeys(Path.Combine(dossier, "1.pub"), Path.Combine(dossier, "1.pvk"), "mdp");
            File.WriteAllText(Path.Combine(dossier, "clair.xml"), "<Trans/>");
            Crypto.Crypto.encrypterFichier(Path.Combine(dossier, "1.pub"), Path.Combine(dossier, "clair.xml"), Path.Combine(dossier, "Entretien.ENC"));
            File.Delete(Path.Combine(dossier, "clair.xml"));

            Projet projet = ProjetAvecFusion("Entretien.wav");
            // The project is not secured yet, so the .ENC file is ignored even with the right
            // password.
            Assert.Equal("", projet.getTranscriptionPath(dossier, "mdp"));
            projet.EstSecuriseP = true;
            // Secured but without a password, nothing is decrypted and the result stays empty.
            Assert.Equal("", projet.getTranscriptionPath(dossier, null));
            // With the password, the .ENC file is decrypted to Entretien.xml in the same folder
            // and that path is returned; the next line checks the content survived.
            Assert.Equal(Path.Combine(dossier, "Entretien.xml"), projet.getTranscriptionPath(dossier, "mdp"));
            Assert.Equal("<Trans/>", File.ReadAllText(Path.Combine(dossier, "Entretien.xml")));
        }

        [Fact]
        public void PhasesEtValidation()
        {
            // While collection waits, the collection label reads "En attente" and the
            // fiabilisation label is blank. Once fiabilisation runs, collection reads "Exécutée".
            // ASupprimer blanks both.
            Projet projet = new Projet { AvancementP = AvancementProjet.CollecteBandesEnAttente };
            Assert.Equal("En attente", projet.PhaseCollecteP);
            Assert.Equal("", projet.PhaseFiabilisationP);
            projet.AvancementP = AvancementProjet.FiabilisationEnCours;
            Assert.Equal("Exécutée", projet.PhaseCollecteP);
            Assert.Equal("En cours", projet.PhaseFiabilisationP);
            projet.AvancementP = AvancementProjet.ASupprimer;
            Assert.Equal("", projet.PhaseCollecteP);
            Assert.Equal("", projet.PhaseFiabilisationP);

            // Setting ProjetValide changes AvancementP as a side effect, even from ASupprimer.
            // True gives FiabilisationTerminee and false gives FiabilisationEnCours.
            projet.ProjetValide = true;
            Assert.Equal(AvancementProjet.FiabilisationTerminee, projet.AvancementP);
            Assert.Equal("Exécutée", projet.PhaseFiabilisationP);
            projet.ProjetValide = false;
            Assert.Equal(AvancementProjet.FiabilisationEnCours, projet.AvancementP);
        }

        [Fact]
        public void MessagesDErreurDesMailsDAlerte()
        {
            // The string indexer returns the error text for a property name. With the alert option
            // off, neither address is checked, not even the malformed secondary one.
            Projet projet = new Projet { OptionMailAlerteP = false, MailAlertePrincipalP = "", MailAlerteSecondaireP = "faux" };
            Assert.Equal("", projet["MailAlertePrincipalP"]);
            Assert.Equal("", projet["MailAlerteSecondaireP"]);
            projet.OptionMailAlerteP = true;
            // Once the option is on, an empty primary address is reported as a mandatory field.
            Assert.Equal("Zone de saisie obligatoire", projet["MailAlertePrincipalP"]);
            projet.MailAlertePrincipalP = "pas un mail";
            Assert.Equal("Veuillez respecter le format suivant « xxx@xxx.xx ».", projet["MailAlertePrincipalP"]);
            // The secondary address is only checked for format; the bad value set at construction
            // is now reported.
            Assert.Equal("Veuillez respecter le format suivant « xxx@xxx.xx ».", projet["MailAlerteSecondaireP"]);
            projet.MailAlertePrincipalP = "paul@exemple.fr";
            // An empty or null secondary address is accepted, as the asserts below show.
            projet.MailAlerteSecondaireP = "";
            Assert.Equal("", projet["MailAlertePrincipalP"]);
            Assert.Equal("", projet["MailAlerteSecondaireP"]);
            projet.MailAlerteSecondaireP = null;
            Assert.Equal("", projet["MailAlerteSecondaireP"]);
            Assert.Equal("", projet.Error);
        }

        [Fact]
        public void LocuteursNommesTriesEtConversions()
        {
            Projet projet = new Projet();
            // The two "S" speakers carry only an automatic label. The other two carry a name, and
            // one also a function.
            projet.AllLocuteurs = new List<Locuteur>
            {
                new Locuteur { NomAffecteSrap = "S10", EstDansXML = true },
                new Locuteur { NomAffecteSrap = "S2", EstDansXML = true },
                new Locuteur { NomL = "Martin", PrenomL = "Paul" },
                new Locuteur { FonctionL = "Présidente", NomL = "Durand", PrenomL = "Anne" },
            };
            // S2 comes back before S10 although given in the other order, which plain string
            // ordering would not produce. Speakers without a name show their automatic label
            // through NomPrenomL.
            Assert.Equal(new[] { "S2", "S10" }, projet.AllLocuteurs.Where(l => l.EstDansXML).Select(l => l.NomPrenomL));
            projet.AllLocuteurs.Add(new Locuteur { NomL = "", PrenomL = "", NomAffecteSrap = "S3", EstDansXML = false });
            projet.AllLocuteurs.Add(new Locuteur { NomL = "", PrenomL = "", NomAffecteSrap = "S4", EstDansXML = true });
            projet.AllLocuteurs.Add(new Locuteur { EstDansXML = true });
            // The expected set matches the speakers with EstDansXML false, whether they have a
            // name, a function or only a label. When a function is set, NomPrenomL shows it
            // instead of the name. The test sorts the result itself because the order is not
            // asserted.
            Assert.Equal(new[] { "Martin Paul", "Présidente", "S3" }, projet.NamedLocuteurs.Select(l => l.NomPrenomL).OrderBy(n => n));

            // Convert maps Civilites to and from its name. Unknown text falls back to Monsieur,
            // while an undefined enum value throws a plain System.Exception.
            Assert.Equal("Mademoiselle", Locuteur.Convert.ToString(Locuteur.Civilites.Mademoiselle));
            Assert.Equal(Locuteur.Civilites.Madame, Locuteur.Convert.ToCivilite("Madame"));
            Assert.Equal(Locuteur.Civilites.Monsieur, Locuteur.Convert.ToCivilite("inconnue"));
            Assert.Throws<System.Exception>(() => Locuteur.Convert.ToString((Locuteur.Civilites)42));
        }

        [Fact]
        public void ValidationXml()
        {
            string dossier = AvecBase.DossierTemporaire();
            File.WriteAllText(Path.Combine(dossier, "bon.xml"), "<Trans><Episode/></Trans>");
            File.WriteAllText(Path.Combine(dossier, "casse.xml"), "<Trans><Episode></Trans>");
            Assert.True(new ValidateXML().Validate(Path.Combine(dossier, "bon.xml")));
            ValidateXML validation = new ValidateXML();
            Assert.False(validation.Validate(Path.Combine(dossier, "casse.xml")));
            // GetErrors keeps the errors of the last call; a later successful Validate on the same
            // instance clears them.
            Assert.NotEmpty(validation.GetErrors());
            Assert.True(validation.Validate(Path.Combine(dossier, "bon.xml")));
            Assert.Empty(validation.GetErrors());
            // The schema requires an Episode child under Trans, but the document names that schema
            // through xsi:noNamespaceSchemaLocation and holds a Section instead. Validate is
            // expected to follow the hint and reject it.
            File.WriteAllText(Path.Combine(dossier, "trans.xsd"), "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"Trans\"><xs:complexType><xs:sequence><xs:element name=\"Episode\"/></xs:sequence></xs:complexType></xs:element></xs:schema>");
            File.WriteAllText(Path.Combine(dossier, "hors-schema.xml"), "<Trans xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"trans.xsd\"><Section/></Trans>");
            Assert.False(validation.Validate(Path.Combine(dossier, "hors-schema.xml")));
        }
    }
}
