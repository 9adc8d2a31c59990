/*
 * Runs the diagnostic series without and with its window, and checks the order, outcome and
 * messages of the six checks. Lancer attaches to both completion events before Run, which must
 * return false. It collects each check's result in order and flags that the whole series ended.
 * One test points the update URL at a local server. Another breaks the file path, the update URL
 * and the parameter table to force failures. The third drives the real form on its own UI thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PridaTec;
using VelroRen;
using Xunit;
using ZalraNex;

namespace BackEnd.Tests
{
    public class VelroRenTests : AvecContexte
    {
        /// <summary>
        /// Both handlers are attached before Run. The list and flag they capture are read right
        /// after Run returns, so only events raised by then are counted.
        /// </summary>
        private List<Diagnostic.DiagnosticEndedEventArgs> Lancer(out bool fini)
        {
            List<Diagnostic.DiagnosticEndedEventArgs> resultats = new List<Diagnostic.DiagnosticEndedEventArgs>();
            bool termine = false;
            Diagnostic diagnostic = new Diagnostic();
            diagnostic.DiagnosticEnded += (sender, e) => resultats.Add(e);
            diagnostic.DiagnosticsEnded += (sender, e) => termine = true;
            Assert.False(diagnostic.Run());
            fini = termine;
            return resultats;
        }

        [Fact]
        public void LesSixVerifications()
        {
            bool fini;
            List<Diagnostic.DiagnosticEndedEventArgs> resultats;
            using (ServeurMiseAJour serveur = new ServeurMiseAJour())
            {
                // The update URL points at the local test server only inside the using block, and
                // the checks run before the server is disposed.
                new ParameterController().Update(Parameter.ApplicationParameters.URLServerUpdate, serveur.Adresse);
                resultats = Lancer(out fini);
            }
            Assert.True(fini);
            Assert.Equal(new[] { Diagnostic.Diagnostics.Internet, Diagnostic.Diagnostics.FTP, Diagnostic.Diagnostics.CPU, Diagnostic.Diagnostics.MACAddress, Diagnostic.Diagnostics.Database, Diagnostic.Diagnostics.DirectoryRights }, resultats.Select(r => r.DiagnosticExecuted).ToArray());
            // Only the FTP check, second in the order, fails here, and its message names a host.
            Assert.Equal(new[] { true, false, true, true, true, true }, resultats.Select(r => r.Success));
            Assert.Contains("www.vendor-host.example", resultats[1].ReturnedMessage);
            // The MAC check's message has one "MAC Address = x" line per address, each ending in
            // CRLF, in the order IxneVio.Utils returns them.
            Assert.Equal(string.Concat(IxneVio.Utils.getMACAddresses().Select(m => "MAC Address = " + m + "\r\n")), resultats[3].ReturnedMessage);
            Assert.Null(resultats[4].ReturnedMessage);
        }

        [Fact]
        public void VerificationsEnEchec()
        {
            // Pointing the project folder in dbconfig.xml at a missing "absent" subfolder makes
            // the directory-rights check, last in the order, fail.
            NouveauContexte();
            File.WriteAllText(Path.Combine(Dossier, "dbconfig.xml"), File.ReadAllText(Path.Combine(Dossier, "dbconfig.xml")).Replace(Projets, Path.Combine(Projets, "absent")));
            ServeurAbsentEtBaseSansParametres();
            bool fini;
            List<Diagnostic.DiagnosticEndedEventArgs> resultats = Lancer(out fini);
            Assert.False(resultats[0].Success);
            Assert.StartsWith("Téléchargement impossible : ", resultats[0].ReturnedMessage);
            Assert.False(resultats[4].Success);
            Assert.False(resultats[5].Success);
            Assert.StartsWith("Erreur d'écriture dans le répertoire", resultats[5].ReturnedMessage);
        }

        [Fact]
        public void FenetreDeDiagnostic()
        {
            Process xvfb = null;
            // With no display set, a virtual X server is started on :97 and given a second before
            // DISPLAY points at it. The finally block kills it.
            if (Environment.GetEnvironmentVariable("DISPLAY") == null)
            {
                xvfb = Process.Start("Xvfb", ":97 -screen 0 1024x768x24");
                Thread.Sleep(1000);
                Environment.SetEnvironmentVariable("DISPLAY", ":97");
            }
            try
            {
                new ParameterController().Update(Parameter.ApplicationParameters.URLServerUpdate, "http://127.0.0.1:1/");
                // With cross-thread checks on, any control update made from a worker thread
                // throws. The run must therefore make its UI updates on the form's thread. The
                // finally block turns the checks back off.
                Control.CheckForIllegalCrossThreadCalls = true;
                F_Main fenetre = new F_Main();
                Button lancer = (Button)fenetre.Controls.Find("B_RUN", true)[0];
                Control texte = fenetre.Controls.Find("TB_RESULT", true)[0];
                string resultat = null;
                fenetre.Shown += (sender, e) => lancer.PerformClick();
                // When the button is enabled again, the result text is copied and the form is
                // closed. This ends Application.Run and lets the thread be joined.
                lancer.EnabledChanged += (sender, e) => { if (lancer.Enabled) { resultat = texte.Text; fenetre.Close(); } };
                Thread ui = new Thread(() => Application.Run(fenetre));
                ui.Start();
                // Le bouton revient quand les six vérifications ont mis leur image, depuis le fil de la fenêtre
                Assert.True(ui.Join(60000));
                Assert.Contains("ERREUR : Téléchargement impossible", resultat);
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
                if (xvfb != null)
                    xvfb.Kill();
            }
        }

        private static void ServeurAbsentEtBaseSansParametres()
        {
            new ParameterController().Update(Parameter.ApplicationParameters.URLServerUpdate, "http://127.0.0.1:1/");
            // Both parameters are read through the context while the parameter table still exists.
            // The table is dropped just after.
            Context.Current.Parameters(Parameter.ApplicationParameters.URLServerUpdate);
            Context.Current.Parameters(Parameter.ApplicationParameters.ApplicationFilesPath);
            PrilaDor.DataBase db = new PrilaDor.DataBase();
            db.InitializeQuery("DROP TABLE [Parametres]");
            db.ExecuteNonQuery();
        }
    }
}
