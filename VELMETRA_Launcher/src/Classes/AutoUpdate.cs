using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using IxneVio;
using ZalraNex;
using static PridaTec.Parameter;

namespace VELMETRA_Launcher.Classes
{
    /// <summary>
    /// Mise à jour automatique depuis le serveur que nomme URLServerUpdate : son fichier version.txt donne
    /// la version disponible, VELMETRA.zip la contient ; la version bêta est dans son dossier beta/.
    /// </summary>
    public static class AutoUpdate
    {
        /// <summary>
        /// Read from the update server root, or from its beta/ folder when beta is requested.
        /// </summary>
        public const string FICHIER_VERSION = "version.txt";
        public const string FICHIER_MISE_A_JOUR = "VELMETRA.zip";
        public const string DOSSIER_BETA = "beta/";
        public const string LANCEUR = "VELMETRA_Launcher.exe";

        /// <summary>
        /// Le lanceur lui-même a été remplacé : il doit être relancé
        /// </summary>
        public static bool IsLanceurMAJ { get; private set; }

        /// <summary>
        /// Installe dans le dossier de l'application la version du serveur si elle est plus récente.
        /// Renvoie vrai si une mise à jour a été installée : le lanceur doit alors s'arrêter.
        /// </summary>
        public static bool UpdateFiles(BackgroundWorker worker, bool beta)
        {
            string adresse = Context.Current.Parameters(ApplicationParameters.URLServerUpdate);
            // Trailing slashes are trimmed and exactly one is added back, so the server address
            // may end with or without a slash. Beta then appends beta/.
            adresse = adresse.TrimEnd('/') + "/" + (beta ? DOSSIER_BETA : "");
            // The local version is the launcher assembly's own version, not the application's.
            string versionLocale = typeof(AutoUpdate).Assembly.GetName().Version.ToString();
            NotifyUI.SendStringNotifyToUI(worker, "Recherche d'une mise à jour...");
            using (WebClient client = new WebClient())
            {
                string versionServeur;
                // Only a WebException on version.txt means "no update". Errors while downloading
                // or unzipping the archive reach the caller.
                try
                {
                    versionServeur = client.DownloadString(adresse + FICHIER_VERSION).Trim();
                }
                catch (WebException ex)
                {
                    Utils.LogDebug("Pas de mise à jour : " + ex.Message);
                    return false;
                }
                // The update is installed only when the server version sorts strictly after the
                // local one under ordinal string comparison. Equal versions return false.
                if (string.CompareOrdinal(Utils.GetVersion(versionServeur), Utils.GetVersion(versionLocale)) <= 0)
                {
                    return false;
                }

                NotifyUI.SendStringNotifyToUI(worker, "Installation de la version " + versionServeur + "...");
                // This temporary folder is reused across runs. CreateDirectory does nothing if it
                // already exists.
                string dossierTemporaire = Path.Combine(Path.GetTempPath(), "VELMETRA_MAJ");
                Directory.CreateDirectory(dossierTemporaire);
                string archive = Path.Combine(dossierTemporaire, FICHIER_MISE_A_JOUR);
                client.DownloadFile(adresse + FICHIER_MISE_A_JOUR, archive);
                string extraction = Utils.Unzip(archive, dossierTemporaire);

                // Le lanceur en cours d'exécution est renommé pour laisser la place au nouveau
                IsLanceurMAJ = File.Exists(Path.Combine(extraction, LANCEUR));
                // LANCEUR is relative, so it resolves against the current directory, which is also
                // where the files are copied. IsLanceurMAJ stays true even when no local launcher
                // exists.
                if (IsLanceurMAJ && File.Exists(LANCEUR))
                {
                    // File.Move fails if the target exists, so an old backup is removed first.
                    // File.Delete does not throw when the file is missing.
                    File.Delete(LANCEUR + ".old");
                    File.Move(LANCEUR, LANCEUR + ".old");
                }
                Utils.FolderCopy(extraction, Directory.GetCurrentDirectory());
                Directory.Delete(extraction, true);
            }
            return true;
        }
    }
}
