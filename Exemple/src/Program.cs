/*
 * Creates a project with a title and dates taken from the clock, then saves it. The reference
 * returned by the save links a new audio file and a new speaker to that project. It then walks
 * Context.Current.ProjectList, making each project current before printing it, its audio files
 * (marking the one equal to its fusion file) and its speakers.
 */
using System;
using PridaTec;
using ZalraNex;

namespace Exemple
{
    /// <summary>
    /// Exemple : un projet, son fichier audio et son locuteur, créés et listés par le Context
    /// </summary>
    class Program
    {
        static void Main()
        {
            string maintenant = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            // The title keeps milliseconds while the dates stop at seconds, so two runs within the
            // same second still get distinct titles.
            string titre = "Entretien du " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff");
            Projet projet = new Projet { TitreP = titre, DateCreationP = maintenant, DateModificationP = maintenant, MailAlertePrincipalP = "", MailAlerteSecondaireP = "" };
            projet.ReferenceP = new ProjectController().Save(projet, true);
            new AudioFileController().Insert(new FichierAudio { NomFA = "entretien.wav", ReferenceFA = "entretien", ReferenceProjetFA = projet.ReferenceP, NumeroPiste = FichierAudio.PISTE_VIRTUELLE, FichierOriginal = "" });
            new LocuteurController().Insert(new Locuteur { NomL = "Martin", PrenomL = "Paul", ReferenceProjetL = projet.ReferenceP });

            Context.Current.ProjectList = null;
            foreach (Projet p in Context.Current.ProjectList)
            {
                Context.Current.CurrentProject = p;
                Console.WriteLine("Projet " + p.ReferenceP + " : " + p.TitreP + " (" + p.AvancementP + ", créé le " + p.DateCreationP + ")");
                foreach (FichierAudio audio in p.AudioFiles)
                    Console.WriteLine("    fichier audio : " + audio.NomFA + (audio == p.FusionFile ? " (fusion)" : ""));
                foreach (Locuteur locuteur in p.AllLocuteurs)
                    Console.WriteLine("    locuteur : " + locuteur.NomPrenomL + " (" + locuteur.CiviliteL + ")");
            }
        }
    }
}
