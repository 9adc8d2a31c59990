/*
 * Builds the test environment above the database: AvecContexte points dbconfig.xml at a new
 * temporary projects folder, clears the static Context instance and puts the file back in Dispose.
 * ServeurMiseAJour is a small HTTP server on the loopback address that serves files from its own
 * temporary folder. LauncherTests uses both.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ZalraNex;

namespace BackEnd.Tests
{
    /// <summary>
    /// Base neuve, dossier des projets neuf (surcharge de dbconfig.xml) et Context neuf
    /// </summary>
    public abstract class AvecContexte : AvecBase, IDisposable
    {
        private static readonly string DbConfig = Path.Combine(Dossier, "dbconfig.xml");
        /// <summary>
        /// Field initializers run before any constructor body, so this holds the untouched text
        /// that Dispose writes back.
        /// </summary>
        private readonly string _dbConfigOriginal = File.ReadAllText(DbConfig);
        protected readonly string Projets = DossierTemporaire();

        protected AvecContexte()
        {
            // Inserts an ApplicationFilesPath element pointing at Projets just before the closing
            // tag; a file without </configuration> is left unchanged.
            File.WriteAllText(DbConfig, _dbConfigOriginal.Replace("</configuration>", "<ApplicationFilesPath>" + Projets + "</ApplicationFilesPath></configuration>"));
            NouveauContexte();
        }

        /// <summary>
        /// Virtual so that a derived test class can do its own cleanup first and then call this
        /// one.
        /// </summary>
        public virtual void Dispose()
        {
            File.WriteAllText(DbConfig, _dbConfigOriginal);
        }

        protected static void NouveauContexte()
        {
            // Sets the private static _current field of Context to null by reflection; if that
            // field is renamed, GetField returns null and this line throws.
            typeof(Context).GetField("_current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        protected string DossierProjet(string reference, string sousDossier)
        {
            // Gives Projets/Projects/reference/sousDossier and creates any missing parent folders.
            string dossier = Path.Combine(Projets, "Projects", reference, sousDossier);
            Directory.CreateDirectory(dossier);
            return dossier;
        }
    }

    /// <summary>
    /// Serveur de mise à jour de test : sert sur 127.0.0.1 son dossier, qui tient index.php
    /// </summary>
    public class ServeurMiseAJour : IDisposable
    {
        private readonly HttpListener _ecoute = new HttpListener();
        public readonly string Adresse;
        public readonly string Dossier = AvecBase.DossierTemporaire();

        public ServeurMiseAJour()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so that
            // HttpListener can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Adresse = "http://127.0.0.1:" + port + "/";
            // An empty index.php means a request for /index.php gets status 200 with an empty
            // body.
            File.WriteAllText(Path.Combine(Dossier, "index.php"), "");
            _ecoute.Prefixes.Add(Adresse);
            _ecoute.Start();
            // A background thread does not keep the test process alive.
            new Thread(() =>
            {
                // Once Dispose closes the listener, GetContext throws, and the empty catch ends
                // the loop and the thread.
                try
                {
                    while (true)
                    {
                        HttpListenerContext requete = _ecoute.GetContext();
                        // Maps the URL path onto the served folder, e.g. /maj/version.txt becomes
                        // Dossier/maj/version.txt.
                        string fichier = Path.Combine(Dossier, requete.Request.Url.AbsolutePath.TrimStart('/'));
                        // A file that exists gives 200 with its bytes; anything else gives 404
                        // with an empty body.
                        requete.Response.StatusCode = File.Exists(fichier) ? 200 : 404;
                        if (File.Exists(fichier))
                            requete.Response.Close(File.ReadAllBytes(fichier), false);
                        else
                            requete.Response.Close();
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _ecoute.Close();
        }
    }
}
