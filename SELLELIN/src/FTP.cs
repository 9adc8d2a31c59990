/*
 * Uploads queued audio files to an FTP or FTPS server, uploads and downloads transcription files,
 * and reports progress as AvancementEventArgs through AvancementChanged. An instance is built with
 * the queue, a web service, a token and an SRAP object, and gets its element through setElem
 * before any transfer. Each transfer method returns early while that element is null.
 * ThreadEnvoiFTP connects through ConnectToFTPServer, which asks the web service for credentials,
 * then calls SendFile and hands the element to SRAP for decoding before releasing the queue. Rebex
 * progress and state events feed genereUnEvenementAvancement, which also stores the last event and
 * any error status on the element.
 */
using System;
using System.Text;
using SELLELIN.WS_FTP;
using Rebex.Net;
using System.IO;
using System.Xml;
using Crypto;
using IxneVio;

namespace SELLELIN
{
    public class FTP
    {
        /// <summary>
        /// Signature of AvancementChanged; the sender is this FTP instance, and ae is also kept on
        /// the element's Avancement property.
        /// </summary>
        public delegate void AvancementEventHandler(object sender, AvancementEventArgs ae);

        /// <summary>
        /// Element currently being served; set by setElem and read by every event handler, so each
        /// transfer method stops at once while it is null.
        /// </summary>
        private ElementFileAttente _elem;
        /// <summary>
        /// Queue that is released and restarted once a send ends, so the next element can be
        /// processed.
        /// </summary>
        private FileAttente _fileAttente;
        public event AvancementEventHandler AvancementChanged;
        /// <summary>
        /// Web service that returns FTP credentials for the token and validates the host; when it
        /// is null, every transfer reports a licence error instead of connecting.
        /// </summary>
        private IFtpService _wsFTP;
        private string _jeton;
        private SRAP _srap;
        private const int DEFAULT_FTP_PORT = 21;
        /// <summary>
        /// Bytes already on the server when an upload is resumed; added to the progress so the
        /// percentage covers the whole file, and reset to 0 before and after each transfer.
        /// </summary>
        private long _remoteOffset;
        /// <summary>
        /// Rebex client, rebuilt by each ConnectToFTPServer call and left null when credentials or
        /// host are refused, which callers test to stop.
        /// </summary>
        private Ftp _ftpClientFTP;     //Object that performs the FTP file send

        public static bool isFTPS
        {
            get
            {
                try
                {
                    // Reads the TransfertSecurise entry of the FTP config file, compared to true
                    // without regard to case; any exception while reading it falls back to plain
                    // FTP.
                    return Utils.getValueFromFtpConfigFile("TransfertSecurise").ToLower() == "true";
                }
                catch (Exception) { return false; }
            }
        }
        
        public string Jeton
        {
            get { return _jeton; }
        }

        internal FTP(FileAttente fileAttente, IFtpService wsFTP, string jeton, SRAP srap)
        {
            _fileAttente = fileAttente;
            _wsFTP = wsFTP;
            _jeton = jeton;
            _srap = srap;
            _elem = null;
        }

        /// <summary>
        /// Must be called before ThreadEnvoiFTP, envoyerFichier, telechargeFichier or abortFTP,
        /// since all of them do nothing while no element is set.
        /// </summary>
        internal void setElem(ElementFileAttente elem)
        {
            _elem = elem;
        }

        /// <summary>
        /// Genere un evenement avancement
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="categorie"></param>
        private void genereUnEvenementAvancement(string message, float pourcentage, ElementFileAttente elem, string categorie = "FTP") 
        {
            // An ERROR category also moves the element to TransfertFTPErreur, so callers only need
            // the category to flag a failure.
            if (categorie.Equals("ERROR"))
            {
                elem.AvancementSRAP = AvancementSRAP.TransfertFTPErreur;
            }
            AvancementEventArgs avt = new AvancementEventArgs(categorie, message, pourcentage, elem, "");
            // Kept on the element so its last progress state can be read without listening to the
            // event.
            elem.Avancement = avt; 
            if (AvancementChanged != null && avt != null)
            {
                AvancementChanged(this, avt);
            }

        }

        /// <summary>
        /// Declanche l'ecoute d un evenement Rebex : Progression de l'envoi
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ftpClientFTP_TransferProgress(object sender, FtpTransferProgressEventArgs e)
        {
            //make sure we're working with a single file
            if (e.LocalPath != null)
            {                
                //get the total file size            
                FileInfo fileInfo = new FileInfo(e.LocalPath);
                // Example: a 1000-byte file resumed with 400 bytes already on the server, after
                // 300 more bytes are sent, gives (300 + 400) / 1000 * 100 = 70 %.
                long totalFileLength = fileInfo.Length;
                // For upload purposes, calculate progress using server offsets. On servers
                // that don't support resuming, this will always be 0
                float fileProgress = ((e.BytesTransferred + _remoteOffset) / (float)totalFileLength) * 100;
                _elem.AvancementSRAP = AvancementSRAP.TransfertFTPEnCours;
                genereUnEvenementAvancement("Transfert FTP en cours (" + (e.BytesPerSecond / 1024).ToString() + " KB/s)", fileProgress, _elem, "FTP");

            }

        }

        /// <summary>
        /// Declanche l'ecoute d un evenement Rebex : Progression de l'envoi
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ftpClientFTP_TransferResult(object sender, FtpTransferProgressEventArgs e)
        {
            if (e.LocalPath != null)
            {
                /// total percentage
                float fileProgress = e.ProgressPercentage;
                // Uses the percentage computed by Rebex, with no resume offset, and labels it as a
                // transcription download.
                genereUnEvenementAvancement("Réception transcription en cours (" + (e.BytesPerSecond / 1024).ToString() + " KB/s)", fileProgress, _elem, "FTP");
          }
          
        }

        internal void abortFTP()
        {
            // Only marks the element and aborts the client; the cancellation event is raised here
            // just when Abort throws, while the sending thread's catch reports the interrupted
            // transfer by reading FTPAborted.
            if (_elem == null)
            {
                return;
            }
            try
            {
                // Set before Abort so that ThreadEnvoiFTP's catch treats the resulting exception
                // as a cancellation and does not queue an automatic retry.
                _elem.FTPAborted = true;
                if (_ftpClientFTP != null)
                {
                    _ftpClientFTP.Abort();
                }
            }
            catch
            {
                if (isFTPS)
                {
                    genereUnEvenementAvancement("Transfert FTP sécurisé annulé", 0, _elem, "ERROR");
                } else
                {
                    genereUnEvenementAvancement("Transfert FTP annulé", 0, _elem, "ERROR");
                }
            }
        }

        /// <summary>
        /// Thread FTP Envoi du fichier au serveur FTP
        /// </summary>
        internal void ThreadEnvoiFTP()
        {
            if (_elem == null)
            {
                return;
            }
            string messageErreurFTP;
            bool isOkFTP = false;
            // Elements that SRAP already identifies skip the upload and go straight to decoding.
            if (_srap.asAnID(_elem)) 
            {
                _srap.lanceDecodage(_elem);
                isOkFTP = true;
                // Cleared before traiterPremierElement, which starts nothing while the queue still
                // marks a job as in progress.
                _fileAttente.TraitementEnCours = false;
                _fileAttente.traiterPremierElement(out messageErreurFTP);
                return;
            }
            try
            {
                ConnectToFTPServer();
                // execute only if a connection was established
                if (_ftpClientFTP == null)
                {
                    return;
                }
                _elem.FTPElem = this;
                // check if the specified directory exists
                if (!_ftpClientFTP.DirectoryExists(_elem.ProjectName))
                {
                    _ftpClientFTP.CreateDirectory(_elem.ProjectName);
                }
                string localFile;
                string remoteFile;
                bool bUseOriginalFile = false;
                // The original file from before conversion is sent when it is still on disk,
                // otherwise the converted file; the remote path is /project/name in both cases.
                if (!_elem.OriginalFileName.Equals("") && File.Exists(_elem.OriginalFileName))
                {
                    localFile = _elem.OriginalFileName;
                    remoteFile = @"/" + _elem.ProjectName + @"/" + _elem.nomFichierOriginalSansRep();
                    bUseOriginalFile = true;
                } else
                {
                    localFile = _elem.FileName;
                    remoteFile = @"/" + _elem.ProjectName + @"/" + _elem.nomFichierSansRep();
                }
                if (_elem.Confidentiel)
                {
                    // The public key is searched in the parent of the file's folder; the first
                    // .pub found encrypts the file into a .ENC copy, while the remote name stays
                    // the unencrypted one. Without any key, the file is sent as is.
                    string elemDirName = _elem.getDirectoryName();
                    elemDirName = Path.GetDirectoryName(elemDirName);
                    string[] files = Directory.GetFiles(elemDirName, @"*.pub", SearchOption.TopDirectoryOnly);
                    if (files.Length > 0)                    {                        
                        Crypto.Crypto.encrypterFichier(files[0] , localFile, localFile + ".ENC");
                        localFile += ".ENC";                
                    }
                }
                // execute the transfer
                SendFile(localFile, remoteFile);
                TimeSpan ts = new TimeSpan();
                if (bUseOriginalFile)
                {
                    // Tells SRAP which kind of file was sent, original or merged, before decoding
                    // starts.
                    _srap.envoyerInfoAudio(localFile, _elem.ProjectName, "INFOORIG:ENVOI FICHIER ORIGINAL", "", 0, 0, "", 0, "",ts);
                }
                else
                {
                     _srap.envoyerInfoAudio(localFile, _elem.ProjectName, "INFOORIG:ENVOI FICHIER FUSION", "", 0, 0, "", 0, "", ts);
                }

                // isOkFTP becomes true only once decoding is launched, so a failure after this
                // point does not requeue the element.
                _srap.lanceDecodage(_elem);
                isOkFTP = true;
                _fileAttente.TraitementEnCours = false;
                _fileAttente.traiterPremierElement(out messageErreurFTP);
            }
            catch (Exception exception)
            {
                /// relance automatique si le FTP s'est arreté tout seul (FTP Timeout)
                _fileAttente.TraitementEnCours = false;
                // An exception not caused by abortFTP is reported and the element is requeued with
                // bAuto true; the queue allows only one automatic retry per element, and a
                // deletion while running sets NbRelanceAuto to 100 to prevent it.
                if (!_elem.FTPAborted)
                {
                    genereUnEvenementAvancement(exception.Message, 0, _elem, "ERROR");
                    if (!isOkFTP && _fileAttente.ajouterALaFileAttente(_elem, out messageErreurFTP, true))
                    {
                        genereUnEvenementAvancement("Je relance automatiquement", 0, _elem, "ERROR");
                    }
                } else
                {
                    // A cancelled element is not requeued; the queue simply moves on to the next
                    // one.
                    _elem.AvancementSRAP = AvancementSRAP.TransfertFTPAnnulé;
                    if (isFTPS) { 
                        genereUnEvenementAvancement("Transfert FTP sécurisé annulé", 0, _elem, "FTP");
                    } else
                    {
                        genereUnEvenementAvancement("Transfert FTP annulé", 0, _elem, "FTP");
                    }
                    _fileAttente.traiterPremierElement(out messageErreurFTP);

                }
                
            }
        }

        /// <summary>
        /// Send the local file to the specified remote path
        /// </summary>
        /// <param name="localFile"></param>
        /// <param name="remoteFile"></param>
        public void SendFile(string FTPLocalName, string FTPRemoteName)
        {
            // Declared outside the try so the finally block can close the stream whatever path the
            // transfer takes.
            Stream localInput = null;
            // Before trying to upload, check if FTP connection entity is still connected
            if (!_ftpClientFTP.GetConnectionState().Connected)
            {
                // If the FTP entity got disconnected create a new one and connect it
                ConnectToFTPServer();
                if (_ftpClientFTP == null)
                {
                    return;
                }
            }

            try
            {
                _remoteOffset = 0;

                // check to see if remote file exists - resuming purposes
                if (_ftpClientFTP.FileExists(FTPRemoteName))
                {
                    // Resume: when the server already holds part of the file, only the missing
                    // bytes are sent. Example: local 1000 bytes and remote 400 bytes start the
                    // progress at 40 % and restart the upload at offset 400. A remote file as long
                    // as the local one, or longer, is left untouched and nothing is sent.
                    _remoteOffset = _ftpClientFTP.GetFileLength(FTPRemoteName);

                    localInput = File.OpenRead(FTPLocalName);
                    if (_remoteOffset < localInput.Length)
                    {
                        this.genereUnEvenementAvancement("Reprise transfert FTP", (float)_remoteOffset / localInput.Length * 100.0f, _elem, "FTP");
                        localInput.Seek(_remoteOffset, SeekOrigin.Begin);
                        // Put the specified stream to the server 
                        _ftpClientFTP.PutFile(localInput, FTPRemoteName, _remoteOffset, -1);
                        _remoteOffset = 0;
                        localInput.Close();
                        localInput = null;
                    }
                }
                else
                {
                    // Open the file for reading
                    localInput = File.OpenRead(FTPLocalName);
                    for (int i = 0; i < FTPRemoteName.Length; i++)
                    {
                        Console.WriteLine(FTPRemoteName[i].ToString() + " : " + ((int) FTPRemoteName[i]).ToString());
                    }
                    _ftpClientFTP.PutFile(FTPLocalName, FTPRemoteName);
                }
            }
                
            catch  {
                throw;
            }
            finally
            {
                // check if there is something to close 
                if (localInput != null)
                {
                    localInput.Close();
                }
                // Disconnects after every send; the client moving to Disconnected is reported by
                // ftpClientFTP_StateChanged as a finished transfer at 100 %.
                if (_ftpClientFTP != null  && _ftpClientFTP.GetConnectionState().Connected)
                {
                   _ftpClientFTP.Disconnect();
                }
            }
            return;
        }

        private String CleanString(String StringToClean)
        {
            ASCIIEncoding cleaner = new ASCIIEncoding();
            byte[] cleanerBytes = cleaner.GetBytes(StringToClean);
            String cleanedString = cleaner.GetString(cleanerBytes);
            return cleanedString;
        }


        /// <summary>
        /// Uploads a transcription file to remotePath, then marks the element as having its
        /// transcription and notifies SRAP through transcriptionTransferee; any failure disconnects
        /// and raises an ERROR event instead.
        /// </summary>
        internal void envoyerFichier(string remotePath, string localPath)
        {
            if (_elem == null)
            {
                return;
            }
            if (_wsFTP == null)
            {
                genereUnEvenementAvancement("Pb licence", 0, _elem, "ERROR");
                return;
            }
            try
            {
                ConnectToFTPServer();
                // execute only if a connection was established
                if (_ftpClientFTP == null)
                {
                    return;
                }
                //execute the transfer
                _remoteOffset = 0;
                _ftpClientFTP.PutFile(localPath, remotePath);
                _ftpClientFTP.Disconnect();
                // Set after Disconnect, whose state handler writes TransfertFTPTerminé, so the
                // element ends with the transcription status.
                _elem.AvancementSRAP = AvancementSRAP.TranscriptionRecue;
                genereUnEvenementAvancement("Transcription manuelle envoyée", 100, _elem, "FTP");
                _srap.transcriptionTransferee(_elem, remotePath);
            }
            catch (Exception exception)
            {
                if (_ftpClientFTP != null && _ftpClientFTP.GetConnectionState().Connected)
                {
                    _ftpClientFTP.Disconnect();
                }
                genereUnEvenementAvancement("Receiving transcription..." + exception.Message , 0, _elem, "ERROR");
            }
    
        }

        /// <summary>
        /// FTP Event : detect if the service is disconnecting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ftpClientFTP_StateChanged(object sender, FtpStateChangedEventArgs e)
        {
            // Every disconnect, including those after downloads or manual uploads, passes through
            // here and sets TransfertFTPTerminé with a 100 % event; later lines in those methods
            // overwrite that status.
            if (e.NewState == FtpState.Disconnected)
            {
                _elem.AvancementSRAP = AvancementSRAP.TransfertFTPTerminé;
                if (isFTPS)
                {
                    genereUnEvenementAvancement("Transfert FTP sécurisé terminé", 100, _elem, "FTP");

                } else
                {
                    genereUnEvenementAvancement("Transfert FTP terminé", 100, _elem, "FTP");
                }
            }
        }

        /// <summary>
        /// Telechargement fichier
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="localpath"></param>
        internal void telechargeFichier(string remotePath, string localPath)
        {
            if (_elem == null)
            {
                return;
            }
            if (_wsFTP == null)
            {
                genereUnEvenementAvancement("Pb licence", 0, _elem, "ERROR");
                return;
            }
            try
            {
                ConnectToFTPServer();
                // execute only if a connection was established
                if (_ftpClientFTP == null)
                {
                    return;
                }
                //execute the transfer
                _remoteOffset = 0;
                // fichier confidentiel : la transcription est récupérée chiffrée
                bool bIsEncrypted = false;
                // A confidential element's transcription is fetched as localPath + .ENC when it
                // exists on the server; if it is missing, the plain GetFile call below runs, and
                // its failure lands in the outer catch.
                if (_elem != null &&  _elem.Confidentiel && _ftpClientFTP.FileExists(remotePath))
                {
                    _ftpClientFTP.GetFile(remotePath, localPath + ".ENC");
                    bIsEncrypted = true;
                }
                else
                {
                    _ftpClientFTP.GetFile(remotePath, localPath);
                }
                _ftpClientFTP.Disconnect();
                // verifie que le fichier est bien formé 
                if (!bIsEncrypted)
                {
                    // Loading the XML checks that the plain transcription is well formed; on
                    // failure, the element keeps the error status from the event instead of
                    // TranscriptionRecue.
                    XmlDocument doc = new XmlDocument();
                    try
                    {
                            doc.Load(localPath);
                    } catch (Exception exception)
                    {
                        genereUnEvenementAvancement("Receiving transcription..." + exception.Message, 0, _elem, "ERROR");
                        return;
                    }
                }
                _elem.AvancementSRAP = AvancementSRAP.TranscriptionRecue;
                genereUnEvenementAvancement("Transcription Reçue", 100, _elem, "FTP");
            }
            catch (Exception exception)
            {
                genereUnEvenementAvancement("Receiving transcription..." + exception.Message, 0, _elem, "ERROR");
            }
        }

 
        /// <summary>
        /// Gets credentials from the web service as a '#'-separated string: field 0 must be OK,
        /// followed by host, user and password, as in OK#host#user#pass. The host must also be
        /// accepted by isFTPServerValide, whose reply is split the same way. Any refusal raises an
        /// ERROR event and leaves _ftpClientFTP null.
        /// </summary>
        private void ConnectToFTPServer() {
            // execute only if a connection was established
            if (_elem == null)
            {
                return;
            }
            // Reset first so every early return below leaves the client null, which is the signal
            // callers check.
            _ftpClientFTP = null;
            if (_wsFTP == null)
            {
                genereUnEvenementAvancement("Pb licence", 0, _elem, "ERROR");
                return;
            }
            string[] identifiantsFTP = _wsFTP.donneMesIdentifiantsFTP(_jeton).Split(new char[] {'#'});
            if (identifiantsFTP[0] != "OK")
            {
                genereUnEvenementAvancement("Identifiants FTP incorrect" ,0 ,_elem , "ERROR");
                return;
            }
            if (_wsFTP.isFTPServerValide(identifiantsFTP[1]).Split(new char[] { '#' })[0] != "OK")
            {
                genereUnEvenementAvancement("Serveur FTP " + identifiantsFTP[1] + " invalide", 0, _elem, "ERROR");

                return;
            }
            ConnectToFTPServer(identifiantsFTP[1], identifiantsFTP[2], identifiantsFTP[3]);
        }

        /// <summary>
        /// Connect to the current FTP server and create a directory if needed
        /// </summary>
        private void ConnectToFTPServer(string Hostname, string UserName, string Password)
        {
            if (_elem == null)
            {
                return;
            }
            _ftpClientFTP = new Ftp();   	// Create FTP Object
            // Links the element back to this instance so the queue's abortFTP calls reach the
            // active client.
            _elem.FTPElem = this;
            // Connect to the FTP server
            if (_elem.Confidentiel || isFTPS)
            {
                // Confidential elements always use explicit TLS on port 21, even when the config
                // asks for plain FTP; certificates are checked with Rebex's default verifier.
                Rebex.Net.TlsParameters p = new Rebex.Net.TlsParameters();
                p.CertificateVerifier = CertificateVerifier.Default;
                _ftpClientFTP.Connect(Hostname, FTP.DEFAULT_FTP_PORT, p, FtpSecurity.Explicit);
            } else { 
                _ftpClientFTP.Connect(Hostname);
            }


            // Login to the FTP server with user name and password
            _ftpClientFTP.Login(UserName, Password);

            // Hook evenement : function call for update staus and bytes sent
            _ftpClientFTP.TransferProgress += new FtpTransferProgressEventHandler(ftpClientFTP_TransferProgress);
            // Handlers are attached after Login, so state changes during connection and login are
            // not reported; only later transfers and the disconnect are.
            _ftpClientFTP.StateChanged += new FtpStateChangedEventHandler(ftpClientFTP_StateChanged);

        }   //End of ConnectToFTPServer

    }
}
