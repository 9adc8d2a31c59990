using System.Collections.Generic;
using System.IO;
using System.Linq;
using PridaTec;
using VelroRen;
using Xunit;
using ZalraNex;

namespace BackEnd.Tests
{
    public class VelroRenTests : AvecContexte
    {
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
                new ParameterController().Update(Parameter.ApplicationParameters.URLServerUpdate, serveur.Adresse);
                resultats = Lancer(out fini);
            }
            Assert.True(fini);
            Assert.Equal(new[] { Diagnostic.Diagnostics.Internet, Diagnostic.Diagnostics.FTP, Diagnostic.Diagnostics.CPU, Diagnostic.Diagnostics.MACAddress, Diagnostic.Diagnostics.Database, Diagnostic.Diagnostics.DirectoryRights }, resultats.Select(r => r.DiagnosticExecuted).ToArray());
            Assert.Equal(new[] { true, false, true, true, true, true }, resultats.Select(r => r.Success));
            Assert.Contains("www.vendor-host.example", resultats[1].ReturnedMessage);
            Assert.Equal(string.Concat(IxneVio.Utils.getMACAddresses().Select(m => "MAC Address = " + m + "\r\n")), resultats[3].ReturnedMessage);
            Assert.Null(resultats[4].ReturnedMessage);
        }

        [Fact]
        public void VerificationsEnEchec()
        {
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

        private static void ServeurAbsentEtBaseSansParametres()
        {
            new ParameterController().Update(Parameter.ApplicationParameters.URLServerUpdate, "http://127.0.0.1:1/");
            Context.Current.Parameters(Parameter.ApplicationParameters.URLServerUpdate);
            Context.Current.Parameters(Parameter.ApplicationParameters.ApplicationFilesPath);
            PrilaDor.DataBase db = new PrilaDor.DataBase();
            db.InitializeQuery("DROP TABLE [Parametres]");
            db.ExecuteNonQuery();
        }
    }
}
