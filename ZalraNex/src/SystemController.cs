/*
 * Holds startup and maintenance routines. TestConnexion and TestDirectoryRights run a series of
 * probes, join the failure messages with newlines and return null when every probe succeeds.
 * VerifDatabaseVersion upgrades the database by reading the stored version and running
 * updatedb_<version>.sql from the current directory, repeating until no script exists or the
 * version stops changing, and it logs to UpdateDB.log. BackgroundWorker starts a background thread
 * that clears TEMP, deletes old projects, resumes audio processing and clears the project cache,
 * in that order.
 */
using IxneVio;
using PrilaDor;
using PridaTec;
using static PridaTec.Parameter;
using System;
using System.Threading;
using System.IO;

namespace ZalraNex
{
    public class SystemController
    {
        public SystemController()
        {

        }

        /// <summary>
        /// Probes reading DbVersion, inserting a parameter keyed by a fresh GUID with the current
        /// timestamp, and deleting it again. Each probe has its own try, so the delete runs even if
        /// the insert failed. If the insert and the delete both fail, the result holds two lines.
        /// </summary>
        public String TestConnexion()
        {
            String strErrors = "";
            String strGuid = Guid.NewGuid().ToString();

            try
            {
                new Parametres_Access().SelectValueFromKey(ParameterNames.DbVersion);
            }
            catch (Exception ex)
            {
                if (strErrors != "") strErrors += Environment.NewLine;
                strErrors += "Erreur dans la récupération de la version : " + ex.Message;
            }

            try
            {
                new ParameterController().Insert(new Parameter(strGuid, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")));
            }
            catch (Exception ex)
            {
                if (strErrors != "") strErrors += Environment.NewLine;
                strErrors += "Erreur dans l'insertion d'une donnée : " + ex.Message;
            }
            try
            {
                new ParameterController().Delete(strGuid);
            }
            catch (Exception ex)
            {
                if (strErrors != "") strErrors += Environment.NewLine;
                strErrors += "Erreur dans la suppression d'une donnée : " + ex.Message;
            }

            if (strErrors != "") return strErrors;

            // Renvoi d'un message nul si pas d'erreur
            return null;
        }

        /// <summary>
        /// Tests both the ApplicationFilesPath folder and the process's current directory, and
        /// reports both on separate lines when both fail.
        /// </summary>
        public string TestDirectoryRights()
        {
            string ErrorMessage = "";
            string err = TestDirectory(Context.Current.Parameters(ApplicationParameters.ApplicationFilesPath));
            if (err != null)
                ErrorMessage += err;
            err = TestDirectory(Environment.CurrentDirectory);
            if (err != null)
            {
                if (ErrorMessage != "") ErrorMessage += Environment.NewLine;
                ErrorMessage += err;
            }
            if (ErrorMessage != "")
                return ErrorMessage;
            return null;
        }

        /// <summary>
        /// Writes an empty file with a GUID name and removes it. File.Delete does not throw for a
        /// missing file, so when creation fails usually only the write error is reported.
        /// </summary>
        private string TestDirectory(string DirectoryPath)
        {
            string ErrorMessage = "";
            string Filename = Path.Combine(DirectoryPath, Guid.NewGuid().ToString() + ".txt");
            try
            {
                File.CreateText(Filename).Close();
            }
            catch (Exception ex)
            {
                ErrorMessage += string.Format("Erreur d'écriture dans le répertoire \"{0}\" : {1}", DirectoryPath, ex.Message);
            }
            try
            {
                File.Delete(Filename);
            }
            catch (Exception ex)
            {
                if (ErrorMessage != "") ErrorMessage += Environment.NewLine;
                ErrorMessage += string.Format("Erreur de suppression dans le répertoire \"{0}\" : {1}", DirectoryPath, ex.Message);
            }

            if (ErrorMessage != "") return ErrorMessage;
            return null;
        }

        /// <summary>
        /// AppendFile false truncates the log. Any I/O error is swallowed, so logging never
        /// interrupts the caller.
        /// </summary>
        private void Log(String Message, Boolean AppendFile = true)
        {
            try
            {
                StreamWriter file = new StreamWriter(Path.Combine(Directory.GetCurrentDirectory(), "UpdateDB.log"), AppendFile);
                file.WriteLine(String.Format("{0} : {1}", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff"), Message));
                file.Close();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Update the database with SQL files
        /// </summary>
        public void VerifDatabaseVersion()
        {
            PrilaDor.DataBase dataB;
            Parametres_Access parAccess = new Parametres_Access();
            bool bFinish = false;
            string slVersion, slFilename, slFilenamePrec = ""; bool bFirst = true;
            dataB = new DataBase();

            // Each pass rereads the version, because the script just run is expected to store a
            // new one.
            while (!bFinish)
            {
                slVersion = parAccess.SelectValueFromKey(ParameterNames.DbVersion);
                //test si la table Parametres existait
                if (slVersion == null)
                {
                    // Passage de la version 2.1.0.1 (pas de table Parametres) à la version 3 (création de la table Parametre)
                    dataB.DatabaseMigration();
                    slVersion = "2.1.0.1";
                }
                slFilename = Path.Combine(Directory.GetCurrentDirectory(), "updatedb_" + slVersion + ".sql");
                if (File.Exists(slFilename))
                {
                    if (bFirst)
                    {
                        // The first script found truncates UpdateDB.log, so the log covers only
                        // the latest upgrade run.
                        Log("Update database...", false);
                        bFirst = false;
                    }
                    // Seeing the same file twice means the last script left the version unchanged,
                    // for example because a query failed. That ends the loop instead of rerunning
                    // the script forever: 3.0 runs updatedb_3.0.sql, and if the version is still
                    // 3.0 afterwards, the loop stops.
                    if (slFilenamePrec == slFilename)
                    {
                        bFinish = true;
                    }
                    else
                    {
                        slFilenamePrec = slFilename;
                        ExecuteSQLFile(slFilename);
                    }
                }
                else
                {
                    bFinish = true;
                }
            }
        }

        private void ExecuteSQLFile(string Filename)
        {
            PrilaDor.DataBase dataB = new DataBase();

            Log("Filename = " + Filename, true);
            try
            {
                String SQLText;
                String[] tsQueryList;
                Boolean bErrorsFound = false;
                FileInfo fi = new FileInfo(Filename);
                StreamReader sr = fi.OpenText();
                SQLText = sr.ReadToEnd();
                sr.Close();
                // Queries are separated by the literal marker SQLEND, and chunks that are empty or
                // whitespace-only are skipped.
                tsQueryList = SQLText.Split(new string[] { "SQLEND" }, StringSplitOptions.None);
                // Execution stops at the first failing query. The failure is logged but not
                // thrown, so VerifDatabaseVersion sees only an unchanged version.
                for (int i = 0; i < tsQueryList.Length && bErrorsFound == false; i++)
                {
                    if (tsQueryList[i].Trim() != "")
                    {
                        try
                        {
                            // The index counts skipped blank chunks as well, so logged numbers are
                            // chunk positions in the file.
                            Log("Execute Query " + i.ToString() + " = " + tsQueryList[i], true);
                            dataB.InitializeQuery(tsQueryList[i]);
                            dataB.ExecuteNonQuery();
                            Log("Success !", true);
                        }
                        catch (Exception ex)
                        {
                            Log("ERROR => " + ex.Message, true);
                            bErrorsFound = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures reading the file go to ApplicationConfiguration.Log, not to
                // UpdateDB.log.
                ApplicationConfiguration.Log("ERREUR : " + ex.Message);
            }
        }

        public void BackgroundWorker()
        {
            // Returns at once; IsBackground lets the process exit without waiting for this thread.
            Thread thrBackground = new Thread(new ThreadStart(_BackgroundWorker));
            thrBackground.IsBackground = true;
            thrBackground.Start();
        }

        /// <summary>
        /// Old projects are deleted with the default one-month cutoff, and the cache is cleared
        /// last so it reflects the deletions.
        /// </summary>
        private void _BackgroundWorker()
        {
            ProjectController ProjectController = new ProjectController();
            AudioFileController AudioController = new AudioFileController();

            // Deleting temporary files
            DeleteTemporaryFiles();

            // Deleting old projects
            ProjectController.DeleteOldProjects();

            // Resuming file treatment
            AudioController.InitQueueFiles();

            // Archive projects
            ProjectController.ArchiveProjects();
        }

        /// <summary>
        /// Removes only top-level files in ApplicationFilesPath/TEMP, stopping silently at the
        /// first failure, and creates the folder when it is absent.
        /// </summary>
        private void DeleteTemporaryFiles()
        {
            string strTempDirectory = Path.Combine(Context.Current.Parameters(ApplicationParameters.ApplicationFilesPath), "TEMP");
            if (strTempDirectory != null)
            {
                if (Directory.Exists(strTempDirectory))
                {
                    try
                    {
                        foreach (string strFile in Directory.GetFiles(strTempDirectory))
                        {
                            File.Delete(strFile);
                        }
                    }
                    catch { }
                }
                else
                {
                    Directory.CreateDirectory(strTempDirectory);
                }
            }

        }
    }

}
