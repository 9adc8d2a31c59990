// Stand-in de Rebex.Net (client FTP payant) pour SELLELIN.FTP : seuls les membres qu'appelle FTP.cs sont là ;
// le travail est confié à FluentFTP. Un nom d'hôte « hôte:port » désigne un serveur sur un autre port que 21.
using System;
using System.IO;
using System.Net.Security;
using FluentFTP;

namespace Rebex.Net
{
    public enum FtpState { Disconnected, Ready }

    public enum FtpSecurity { Unsecure, Explicit, Implicit }

    public class CertificateVerifier
    {
        public static readonly CertificateVerifier Default = new CertificateVerifier();
    }

    public class TlsParameters
    {
        public CertificateVerifier CertificateVerifier { get; set; }
    }

    public class FtpTransferProgressEventArgs : EventArgs
    {
        public string LocalPath { get; internal set; }
        public long BytesTransferred { get; internal set; }
        public long BytesPerSecond { get; internal set; }
        public int ProgressPercentage { get; internal set; }
    }

    public delegate void FtpTransferProgressEventHandler(object sender, FtpTransferProgressEventArgs e);

    public class FtpStateChangedEventArgs : EventArgs
    {
        public FtpState NewState { get; internal set; }
    }

    public delegate void FtpStateChangedEventHandler(object sender, FtpStateChangedEventArgs e);

    public class FtpConnectionState
    {
        public bool Connected { get; internal set; }
    }

    public class Ftp
    {
        private FtpClient _client;
        private volatile bool _abandon;

        public event FtpTransferProgressEventHandler TransferProgress;
        public event FtpStateChangedEventHandler StateChanged;

        public void Connect(string serverName)
        {
            Connect(serverName, 21, null, FtpSecurity.Unsecure);
        }

        /// <summary>
        /// Nothing connects here; the connection opens only in Login. TlsParameters is ignored, and
        /// a certificate is accepted only without policy errors. A port after the last colon
        /// replaces serverPort, so 'serveur:2121' uses 2121.
        /// </summary>
        public void Connect(string serverName, int serverPort, TlsParameters parameters, FtpSecurity security)
        {
            int separateur = serverName.LastIndexOf(':');
            if (separateur > 0)
            {
                serverPort = int.Parse(serverName.Substring(separateur + 1));
                serverName = serverName.Substring(0, separateur);
            }
            _client = new FtpClient(serverName, serverPort);
            if (security != FtpSecurity.Unsecure)
            {
                _client.Config.EncryptionMode = security == FtpSecurity.Explicit ? FtpEncryptionMode.Explicit : FtpEncryptionMode.Implicit;
                _client.ValidateCertificate += (control, e) => e.Accept = e.PolicyErrors == SslPolicyErrors.None;
            }
        }

        public void Login(string userName, string password)
        {
            _client.Credentials = new System.Net.NetworkCredential(userName, password);
            _client.Connect();
        }

        public FtpConnectionState GetConnectionState()
        {
            return new FtpConnectionState { Connected = _client != null && _client.IsConnected };
        }

        public bool DirectoryExists(string path)
        {
            return _client.DirectoryExists(path);
        }

        public void CreateDirectory(string path)
        {
            _client.CreateDirectory(path);
        }

        public bool FileExists(string path)
        {
            return _client.FileExists(path);
        }

        public long GetFileLength(string path)
        {
            return _client.GetFileSize(path);
        }

        // Progression de FluentFTP rendue sous la forme de Rebex ; un transfert abandonné s'arrête là
        private Action<FtpProgress> Progression(string localPath)
        {
            return p =>
            {
                if (_abandon)
                    throw new OperationCanceledException("Transfert FTP abandonné");
                if (TransferProgress != null)
                    TransferProgress(this, new FtpTransferProgressEventArgs { LocalPath = localPath, BytesTransferred = p.TransferredBytes, BytesPerSecond = (long)p.TransferSpeed, ProgressPercentage = (int)Math.Max(0, p.Progress) });
            };
        }

        private long Verifie(FtpStatus status, string path, long length)
        {
            if (_abandon)
                throw new OperationCanceledException("Transfert FTP abandonné");
            if (status != FtpStatus.Success)
                throw new IOException("Transfert FTP en échec : " + path);
            return length;
        }

        public long PutFile(string localPath, string remotePath)
        {
            return Verifie(_client.UploadFile(localPath, remotePath, FtpRemoteExists.Overwrite, false, FtpVerify.None, Progression(localPath)), remotePath, new FileInfo(localPath).Length);
        }

        // Envoie le flux depuis sa position courante, écrit à partir de remoteOffset (reprise)
        public long PutFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
        {
            // length is ignored, and remoteOffset only chooses Resume when positive. The count
            // returned is what lay after the position, e.g. 600 for a 1000-byte stream at 400, and
            // the stream is disposed.
            long envoye = sourceStream.Length - sourceStream.Position;
            FtpRemoteExists mode = remoteOffset > 0 ? FtpRemoteExists.Resume : FtpRemoteExists.Overwrite;
            FtpStatus status = _client.UploadStream(sourceStream, remotePath, mode, false, Progression(null));
            sourceStream.Dispose();
            return Verifie(status, remotePath, envoye);
        }

        // Écrit dans le fichier au fil du transfert : une progression ne compte que des octets déjà écrits
        public long GetFile(string remotePath, string localPath)
        {
            Action<FtpProgress> progression = Progression(localPath);
            using (FileStream local = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                bool recu = _client.DownloadStream(local, remotePath, 0, p =>
                {
                    local.Flush();
                    if (local.Length > 0)
                        progression(p);
                });
                return Verifie(recu ? FtpStatus.Success : FtpStatus.Failed, remotePath, local.Length);
            }
        }

        public void Abort()
        {
            // The flag is never cleared, so after Abort every later transfer of this object
            // throws.
            _abandon = true;
        }

        public void Disconnect()
        {
            if (_client != null)
            {
                _client.Disconnect();
                _client.Dispose();
                _client = null;
            }
            // StateChanged is raised only here and only with Disconnected, even when no client
            // existed.
            if (StateChanged != null)
                StateChanged(this, new FtpStateChangedEventArgs { NewState = FtpState.Disconnected });
        }
    }
}
