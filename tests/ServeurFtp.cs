/*
 * Runs a pyftpdlib script as a Python child process, serving a temporary directory to one user on
 * a free loopback port. It writes ftpconfig.xml into AvecBase.Dossier so the code under test
 * connects to this server. The constructor returns once the port accepts a connection or after
 * about ten seconds of tries. Dispose kills the process. The password argument only changes the
 * config file, so a test can make logins fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BackEnd.Tests
{
    /// <summary>
    /// Serveur FTP de test (pyftpdlib de Debian) sur 127.0.0.1, nommé dans le ftpconfig.xml du programme
    /// </summary>
    public class ServeurFtp : IDisposable
    {
        /// <summary>
        /// Arguments are port, root directory and a bytes-per-second limit. A limit of 0 leaves
        /// transfers unthrottled; otherwise the throttled handler applies it to both directions.
        /// The user gets full permissions on the root.
        /// </summary>
        private const string Script = @"
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler, ThrottledDTPHandler
from pyftpdlib.servers import FTPServer
port, dossier, debit = int(sys.argv[1]), sys.argv[2], int(sys.argv[3])
autorisations = DummyAuthorizer()
autorisations.add_user('velmetra', 'velmetra', dossier, perm='elradfmwMT')
FTPHandler.authorizer = autorisations
if debit:
    ThrottledDTPHandler.read_limit = debit
    ThrottledDTPHandler.write_limit = debit
    FTPHandler.dtp_handler = ThrottledDTPHandler
FTPServer(('127.0.0.1', port), FTPHandler).serve_forever()
";
        private readonly Process _process;
        public readonly string Dossier = AvecBase.DossierTemporaire();
        public readonly int Port;

        public ServeurFtp(int debit = 0, string motDePasse = "velmetra")
        {
            // Port 0 lets the OS choose a free port, which is released at once so the Python
            // server can bind it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // Double quotes in the script are escaped because it travels inside a quoted -c
            // argument; the directory is quoted too.
            _process = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-c \"" + Script.Replace("\"", "\\\"") + "\" " + Port + " \"" + Dossier + "\" " + debit) { UseShellExecute = false });
            // Tries to connect up to 100 times, 100 ms apart. If the server never answers, the
            // constructor continues without error.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", Port).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            // Written only after the server answers; it points at loopback with plain FTP and the
            // given password.
            File.WriteAllText(Path.Combine(AvecBase.Dossier, "ftpconfig.xml"), "<configuration><TransfertSecurise>false</TransfertSecurise><Hote>127.0.0.1</Hote><Port>" + Port
                + "</Port><Utilisateur>velmetra</Utilisateur><MotDePasse>" + motDePasse + "</MotDePasse><Dossier>" + Dossier + "</Dossier></configuration>");
        }

        public void Dispose()
        {
            // Waits for the killed process to exit so its port and files are released before the
            // next test.
            _process.Kill();
            _process.WaitForExit();
        }
    }
}
