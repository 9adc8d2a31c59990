/*
 * Gives each test a new SQLite database: the AvecBase constructor sets French culture, deletes
 * VELMETRA.db in the test output folder and rebuilds it by running VELMETRA.sql, and
 * DossierTemporaire hands out unique scratch folders. The assembly attribute turns off parallel
 * tests, because all tests share that one database file.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Base de test neuve, faite du schéma livré avec PrilaDor, là où dbconfig.xml la cherche
    /// </summary>
    public abstract class AvecBase
    {
        public static readonly string Dossier = AppDomain.CurrentDomain.BaseDirectory;

        protected AvecBase()
        {
            // Set for new threads and for the current one, so parsing and formatting in tested
            // code use the French decimal comma.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr-FR");
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
            NouvelleBase(Path.Combine(Dossier, "VELMETRA.db"));
        }

        public static void NouvelleBase(string fichier)
        {
            // Pooled connections can keep the old file open, and deleting it would then fail;
            // File.Delete does nothing if the file is missing.
            SqliteConnection.ClearAllPools();
            File.Delete(fichier);
            // Sets up the native SQLite provider before the first connection is opened.
            SQLitePCL.Batteries.Init();
            using (SqliteConnection con = new SqliteConnection("Data Source=" + fichier))
            {
                con.Open();
                SqliteCommand cmd = con.CreateCommand();
                // The whole schema script runs as one command, and Microsoft.Data.Sqlite executes
                // its statements in turn.
                cmd.CommandText = File.ReadAllText(Path.Combine(Dossier, "VELMETRA.sql"));
                cmd.ExecuteNonQuery();
            }
        }

        public static string DossierTemporaire()
        {
            // A GUID in the name makes each folder unique; nothing here deletes it.
            string dossier = Path.Combine(Path.GetTempPath(), "velmetra-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            return dossier;
        }
    }
}
