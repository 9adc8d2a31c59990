using System;
using IxneVio;
using System.IO;

namespace SELLELIN
{
    /// <summary>
    /// Element de la file d'attente des fichiers à envoyer à IXVEREX
    /// </summary>
    public class ElementFileAttente 
    {
        private string _fileName;
        private string _projectName;
        private string _transcriptionFileName;
        private AvancementEventArgs _avt;
        private AvancementSRAP _avtSRAP;
        private int _nbRelanceAuto;
        private FTP _ftp;
        private string _adresseMailContact;
        private bool _ftpAborted;
        private string _originalFileName;
        private string _description;
        private bool _confidentiel; // fichier sensible : chiffré avec une clef publique pour envoi

        /// <summary>
        /// Constructeur d'un nouvel élément de la file d'attente
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="projectName"></param>
        /// <param name="transcriptionFileName"></param>
        /// <param name="adresseMailContact"></param>
        /// <param name="description"></param>
        /// <param name="monFTP"></param>
        /// <param name="orignalFileName"></param>
        public ElementFileAttente(string fileName, string projectName, string transcriptionFileName, string adresseMailContact, string description, bool Confidentiel, FTP monFTP, string orignalFileName = "")
        {
            _fileName = fileName;
            _projectName = projectName;
            _nbRelanceAuto = 0;
            _transcriptionFileName = transcriptionFileName;
            _ftp = monFTP;
            _adresseMailContact = adresseMailContact;
            _ftpAborted = false;
            // A new element starts out waiting, with no retry counted and no progress until the
            // transfer reports some.
            _avtSRAP = AvancementSRAP.TransferFTPEnAttente;
            _avt = null;
            // An empty original name means there is no original, and the upload then sends
            // FileName instead.
            _originalFileName = orignalFileName;
            _description = description;
            _confidentiel = Confidentiel;
        }

        /// <summary>
        /// Test si l'élément est identique (sur le fichier et le projet)
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="projectName"></param>
        /// <returns></returns>
        internal bool cmp(string fileName, string projectName)
        {
            // Identity is the pair of file name and project, compared ordinally and
            // case-sensitively. The queue uses this pair to find, rank and remove an element.
            if (_fileName.Equals(fileName) && _projectName.Equals(projectName))
            {
                return true;
            }
            return false;
        }
        internal bool cmp(ElementFileAttente elem2)
        {
            if (_fileName.Equals(elem2.FileName) && _projectName.Equals(elem2.ProjectName))
            {
                return true;
            }
            return false;
        }

        internal long fileLength()
        {
            // This returns 0 when the file is missing, so a missing file and an empty one look the
            // same.
            if (!File.Exists(_fileName))
            {
                return 0;
            }
            FileInfo fileInfo = new FileInfo(_fileName);
            return fileInfo.Length;
        }


        /// <summary>
        /// Retourne le dossier du document en cours de traitement
        /// </summary>
        /// <returns></returns>
        public string getDirectoryName()
        {
            // This returns an empty string, not null, when the file no longer exists.
            if (!File.Exists(_fileName))
            {
                return "";
            }
            FileInfo fileInfo = new FileInfo(_fileName);
            return fileInfo.DirectoryName;
        }

        public string nomFichierSansRep()
        {
            if (!File.Exists(_fileName))
            {
                return "";
            }
            FileInfo fileInfo = new FileInfo(_fileName);
            return fileInfo.Name;
        }

        public string nomFichierOriginalSansRep()
        {
            if (!File.Exists(_originalFileName))
            {
                return "";
            }
            FileInfo fileInfo = new FileInfo(_originalFileName);
            return fileInfo.Name;
        }

        public bool renommeFichierOriginal(string newNameSansPathSansExt)
        {
            if (!File.Exists(_originalFileName))
            {
                return false;
            }
            
            FileInfo fileInfo = new FileInfo(_originalFileName);
            // This copies rather than moves. The old file stays on disk, the extension is kept,
            // and an existing target is overwritten. For example, C:\in\rec.wav with "x" gives
            // C:\in\x.wav.
            string newFileName = Path.Combine(fileInfo.DirectoryName, newNameSansPathSansExt + fileInfo.Extension);
            File.Copy(_originalFileName, newFileName, true );
            // _originalFileName only changes once the copy is found on disk; otherwise the old
            // name is kept and false is returned.
            if (File.Exists(newFileName))
            {
                _originalFileName = newFileName;
                return true;
            }
            return false;

        }

        #region variables_accesseurs
        /// <summary>
        /// Description du document
        /// </summary>
        /// <returns></returns>
        public string Description
        {
            get { return _description; }
        }
        public bool Confidentiel
        {
            get { return _confidentiel; }
        }

        /// <summary>
        /// Nom du fichier
        /// </summary>
        /// <returns></returns>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// Nom du fichier d'origine (avant conversion)
        /// </summary>
        public string OriginalFileName
        {
            get { return _originalFileName; }
        }

        /// <summary>
        /// Projet associé au document en cours de traitement
        /// </summary>
        /// <returns></returns>
        public string ProjectName
        {
            get { return _projectName; }
        }

        /// <summary>
        /// Nom du fichier de transcription à recevoir
        /// </summary>
        /// <returns></returns>
        public string TranscriptionFileName
        {
            get { return _transcriptionFileName; }
        }

        /// <summary>
        /// Adresse de l'émetteur du document
        /// </summary>
        /// <returns></returns>
        public string AdresseMailContact
        {
            get { return _adresseMailContact; }
        }

        /// <summary>
        /// Nombre de relance en cas d'erreur
        /// </summary>
        /// <returns></returns>
        public int NbRelanceAuto
        {
            // FileAttente refuses an automatic retry once this goes above 1. It sets the value to
            // 100 to block any retry after a forced stop.
            get { return _nbRelanceAuto; }
            set { _nbRelanceAuto = value; }
        }

        public bool FTPAborted
        {
            // This is set by FTP.abortFTP. The upload error handler reads it to tell a
            // cancellation apart from a failure that gets an automatic retry.
            get { return _ftpAborted; }
            set { _ftpAborted = value; }
        }

        public FTP FTPElem
        {
            // This is the FTP object working for this element. FileAttente stops a transfer by
            // calling abortFTP through it.
            get { return _ftp; }
            set { _ftp = value; }
        }
        /// <summary>
        /// Retourne l'avancement de l'élément
        /// </summary>
        /// <returns></returns>
        public AvancementEventArgs Avancement
        {
            get { return _avt; }
            set { _avt = value; }
        }

        /// <summary>
        /// Retourne AvancementSRAP de l'élément
        /// </summary>
        /// <returns></returns>
        public AvancementSRAP AvancementSRAP
        {
            get { return _avtSRAP; }
            set { _avtSRAP = value; }
        }



        #endregion
    }
     
}
