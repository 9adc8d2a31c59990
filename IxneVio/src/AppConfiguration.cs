/*
 * Gathers the application's shared folder names and its temporary file limit as constants,
 * alongside one process-wide export folder path that code may reassign.
 */
using System.Security.Cryptography.X509Certificates;


namespace IxneVio
{
    public class ApplicationConfiguration
    {
        #region Constant
        public const int NbTemporaryFilesMax = 30;
        public const string FOLDER_TEMP = "TEMP";
        public const string FOLDER_ARCHIVES = "Archive";
        public const string FOLDER_PARAMETRAGE = "Parametrage";
        public const string FOLDER_PROJECTS = "Projects";
        public const string FOLDER_AUDIOFILES = "FichiersAudio";
        public const string FOLDER_TRANSCRIPTIONS = "FichiersTranscription";
        public const string FOLDER_FTPFILES = "FichiersFTP";
        public const string FOLDER_AUDIOPLAYER = "LecteurAudio";
        /// <summary>
        /// Unlike the constants above, this is a settable static field, so a change made anywhere
        /// applies to the whole process.
        /// </summary>
        public static string FOLDER_EXPORT_DEFAULT = "";
        #endregion

        public static void Log(string sMessage)
        {
        }
    }


    public class VELMETRAException
    {
        public VELMETRAException() { }
    }
}
