/*
 * Base class for table classes that build SQL text and run it over OLE DB. A caller sets the text
 * with InitializeQuery, adds DataParameter values, then calls ExecuteReader, ExecuteScalar or
 * ExecuteNonQuery. Each of these turns every '?' marker into a quoted or bare literal through
 * PreFormatQuery, AppendParameter and FormatQuery. Each call opens and closes its own
 * OleDbConnection, using one connection string shared by every instance. The class also converts
 * values to and from the database and runs a one-off migration from an older database file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data;
using IxneVio;
using PridaTec;

namespace PrilaDor
{
    public class DataBase
    {
        /// <summary>
        /// Created on first use, so it is never null. It keeps its items after a query runs until
        /// InitializeQuery clears them.
        /// </summary>
        protected List<DataParameter> Parameters
        {
            get
            {
                if (_Parameters == null)
                {
                    _Parameters = new List<DataParameter>();
                }
                return _Parameters;
            }
            set
            {
                _Parameters = value;
            }
        }
        private List<DataParameter> _Parameters;
        /// <summary>
        /// Static, so it is read once by the first constructor and then shared by every DataBase
        /// instance.
        /// </summary>
        private static string _connexion;
        public string Query { get { return _Query; } }
        /// <summary>
        /// Replaced by the fully formatted text when a query runs, so the '?' markers are gone
        /// afterwards.
        /// </summary>
        private string _Query;
        /* Constructeur */
        public DataBase()
        {
            if (_connexion == null)
                _connexion = Utils.getValueFromDbConfigFile("ConnectionString");
        }

        /// <summary>
        /// Call this before every execution. The previous run left _Query formatted and Parameters
        /// still filled, so re-running without it would format an already formatted query again.
        /// </summary>
        public void InitializeQuery(string Query)
        {
            _Query = Query;
            Parameters.Clear();
        }

        /* Fonctions standards */
        private string FormatQuery(string query, object[] Parameters)
        {
            // Doubles every single quote so a value cannot end its literal early, e.g. O'Neil
            // becomes O''Neil, which the quoted placeholder turns into 'O''Neil'. A null entry
            // becomes an empty string.
            for (var i = 0; i < Parameters.Length; i++)
            {
                if (Parameters[i] == null)
                {
                    Parameters[i] = "";
                }
                else
                {
                    Parameters[i] = Parameters[i].ToString().Replace("'", "''");
                }
            }
            // Replaces each {i} left by AppendParameter with the escaped value at index i.
            return string.Format(query, Parameters);
        }
		
        /// <summary>
        /// This is an iterator, so nothing runs until the caller starts enumerating. The connection
        /// stays open until enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<OleDbDataReader> ExecuteReader()
        {
            PreFormatQuery();
            using (OleDbConnection con = new OleDbConnection())
            {
                con.ConnectionString = _connexion;
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = con;
                    cmd.CommandText = Query;
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Connection.Open();
                    using (OleDbDataReader dbRdr = cmd.ExecuteReader())
                    {
                        while (dbRdr.Read())
                        {
                            // The same reader object is yielded for every row, so the caller must
                            // read its columns before asking for the next row.
                            yield return dbRdr;
                        }
                        dbRdr.Close();
                    }
                    cmd.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Rewrites _Query in place: each '?' becomes a {i} placeholder, quoted for strings, and
        /// then FormatQuery substitutes the values.
        /// </summary>
        private void PreFormatQuery()
        {
            //s'il n'y a pas de commande
            if (Query == null || Query == "")
                throw new Exception("CommandSQL non reconnue par VELMETRA");
            //s'il y a des paramètres
            if (Parameters.Count > 0)
            {
                //On prépare à la fusion les paramètres dans notre requette string
                string[] paramQuery = Query.Split('?');
                StringBuilder stbQuery = new StringBuilder();
                object[] values = new object[Parameters.Count];
                //boucle de fusion ( null / double / boolean / string )
                for (int i = 0; i < paramQuery.Length - 1; i++)
                {
                    stbQuery.Append(paramQuery[i]);
                    AppendParameter(ref stbQuery, i, ref values);
                }
                // The piece after the last marker has no placeholder, so it is appended alone.
                _Query = stbQuery.Append(paramQuery[paramQuery.Length - 1]).ToString();
                _Query = FormatQuery(Query, values);
            }
        }

        /// <summary>
        /// Returns the first column of the first row. Any exception, including a failed open, is
        /// turned into null, so a null result does not tell a failure apart from an empty result.
        /// </summary>
        public object ExecuteScalar()
        {
            PreFormatQuery();
            using (OleDbConnection con = new OleDbConnection())
            {
                con.ConnectionString = _connexion;
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = con;
                    cmd.CommandText = Query;
                    cmd.CommandType = CommandType.Text;
                    try
                    {
                        con.Open();
                        return cmd.ExecuteScalar();
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    finally
                    {
                        con.Close();
                    }
                }
            }
        }

        public void ExecuteNonQuery()
        {
            //s'il n'y a pas de commande
            if (Query == null || Query == "")
                throw new Exception("CommandSQL non reconnue par VELMETRA");
            //s'il y a des paramètres
            if (Parameters.Count > 0)
            {
                // The first six characters are checked next, so shorter text cannot be tested for
                // INSERT.
                if (Query.Length < 6)
                    throw new Exception("CommandSQL non reconnue par VELMETRA");
                //dans le cas d'un insert, il faut reconstruire la requette
                if (Query.Substring(0, 6).ToLower() == "insert")
                {
                    StringBuilder stbFields = new StringBuilder();
                    StringBuilder stbValues = new StringBuilder();
                    // Builds ", name" and ", ?" for each parameter; Substring(2) then drops the
                    // leading separator.
                    for (int i = 0; i < Parameters.Count; i++)
                    {
                        stbFields.Append(", " + Parameters[i].ParameterName);
                        stbValues.Append(", ?");
                    }
                    // With parameters CodeContact and Nom, "INSERT INTO [Contact]({0})
                    // VALUES({1})" becomes "INSERT INTO [Contact](CodeContact, Nom) VALUES(?, ?)".
                    _Query = string.Format(Query, stbFields.ToString().Substring(2), stbValues.ToString().Substring(2));
                    
                }
                // Runs for every statement with parameters, so the '?' markers, whether just added
                // for an INSERT or written by the caller, become literal values.
                PreFormatQuery();
            }
            using (OleDbConnection conn = new OleDbConnection())
            {
                conn.ConnectionString = _connexion;
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = Query;
                    cmd.CommandType = System.Data.CommandType.Text;
                    // Zero removes the time limit, so long statements such as table alterations
                    // are not cut off.
                    cmd.CommandTimeout = 0;
                    try
                    {
                        cmd.Connection.Open();
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Errors reach the caller; the finally block still closes the connection.
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the placeholder form for one parameter and stores its value at the same index in
        /// Values. For example, a String "abc" at index 1 appends '{1}', a Double 3,5 appends {1}
        /// with value "3.5", and a null appends {1} with value "NULL".
        /// </summary>
        private void AppendParameter(ref StringBuilder SBToAppend, int Index, ref object[] Values)
        {
            // Null and DBNull get an unquoted placeholder and the text NULL, so the SQL receives
            // the keyword rather than the string 'NULL'. The change is written back to the
            // parameter itself.
            if (Parameters[Index].Value == null || Parameters[Index].Value == DBNull.Value)
            {
                SBToAppend.Append("{" + Index.ToString() + "}");
                Parameters[Index].Value = "NULL";
            }
            else if (Parameters[Index].DbType == System.Data.DbType.String)
            {
                // Only non-null String values are wrapped in quotes. Every other type is inserted
                // bare, so its ToString form must already be valid SQL.
                SBToAppend.Append("'{" + Index.ToString() + "}'");
            }
            else
            {
                SBToAppend.Append("{" + Index.ToString() + "}");
            }
            // Commas become dots so a decimal comma from ToString, e.g. "12,5", reads as 12.5 in
            // SQL. A "NULL" value passes through unchanged.
            if (Parameters[Index].DbType == System.Data.DbType.Double)
            {
                Parameters[Index].Value = Parameters[Index].Value.ToString().Replace(",", ".");
            }
            else if (Parameters[Index].DbType == System.Data.DbType.Boolean && !"NULL".Equals(Parameters[Index].Value))
            {
                Parameters[Index].Value = Convert.ToBoolean(Parameters[Index].Value) ? 1 : 0;
            }
            Values[Index] = Parameters[Index].Value;
        }

        /// <summary>
        /// Without a type hint, the stored object must already be of type T for the cast below to
        /// work.
        /// </summary>
        public T ConvertFromDBVal<T>(object obj)
        {
            return ConvertFromDBVal<T>(obj, null);
        }

        public T ConvertFromDBVal<T>(object obj, Type objType)
        {
            // Null or DBNull gives default(T): null for string, 0 for int.
            if (obj == null || obj == DBNull.Value)
                return default(T);
            // objType picks a conversion before the cast. Unboxing needs an exact type match, so
            // for example a 16-bit integer column read as int needs typeof(int) here.
            if (objType == typeof(DateTime))
            {
                obj = Convert.ToDateTime(obj);
            }
            else if (objType == typeof(float))
            {
                obj = Utils.ConversionStringToFloat(obj.ToString());
            }
            else if (objType == typeof(double))
            {
                obj = Utils.ConversionStringToDouble(obj.ToString());
            }
            else if (objType == typeof(int))
            {
                obj = Convert.ToInt32(obj);
            }
            return (T)obj;
        }

        /* Fonctions spécifiques */
        /* Convertir une donnée provenant de la base de donnée dans un format interprétable par Access ("YYYY-MM-DD hh:mm:ss") */
        protected string ConvertToDateTimeFormat(object DateToConvert)
        {
            // Null or empty input gives an empty string. When this result is bound as a String
            // parameter, it is written as '' rather than NULL.
            if (DateToConvert == null || DateToConvert.ToString() == "")
                return "";
            try
            {
                DateTime myDate = Convert.ToDateTime(DateToConvert);
                // Produces year-month-day with a 24-hour time, which the insert can quote as a
                // string literal.
                return myDate.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch
            {
                // A value that does not parse as a date is passed on as its own text.
                return DateToConvert.ToString();
            }
        }

        /* Convertir une donnée provenant d'Access dans un format interprétable par l'application VELMETRA (format U.E "DD/MM/YYYY hh:mm:ss") */
        protected string ConvertFromDateTimeFormat(string DateToConvert)
        {
            try
            {
                // Reformats to day/month/year with a 24-hour time; parsing follows the current
                // culture.
                DateTime myDate = Convert.ToDateTime(DateToConvert);
                return myDate.ToString("dd/MM/yyyy HH:mm:ss");
            }
            catch
            {
                // Unparseable input is returned unchanged rather than raising.
                return DateToConvert;
            }
        }
        
        /// <summary>
        /// Copies data from an older database file into the database behind _connexion, then
        /// upgrades the Parametres table. It copies the old parameters, adds four new keys, adds
        /// the paramDisplayName column and fills it, removes obsolete keys, copies the project
        /// tables row by row, and sets DbVersion last. Every statement goes through
        /// ExecuteNonQuery, which throws on failure, so an error stops the method before the
        /// version is written.
        /// </summary>
        public void DatabaseMigration()
        {
            // This source connection is separate from _connexion; the adapters below only read
            // from it.
            string connection = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=C:\\VELMETRA\\Parametrage\\VELMETRA_DataBase.accdb;Jet OLEDB:Database Password=DATABASE_PASSWORD_PLACEHOLDER";
            
            // Fill opens and closes the source connection itself and loads every row into memory.
            OleDbDataAdapter dbAdapter1 = new OleDbDataAdapter("SELECT * FROM [PARAMETRES]", connection);
            DataTable dtb1 = new DataTable();
            dbAdapter1.Fill(dtb1);
            // Each source row becomes its own INSERT, with parameter names matching the target
            // columns.
            foreach (DataRow dtr in dtb1.Rows)
            {
                InitializeQuery("INSERT INTO [Parametres]({0}) VALUES({1})");
                Parameters.Add(new DataParameter("paramKey", DbType.String, dtr["paramKey"]));
                Parameters.Add(new DataParameter("paramValue", DbType.String, dtr["paramValue"]));
                Parameters.Add(new DataParameter("paramCategory", DbType.String, dtr["paramCategory"]));
                ExecuteNonQuery();
            }
            // New keys are inserted with their category; the updates below set categories again
            // for keys that may already exist.
            InitializeQuery("INSERT INTO [Parametres]({0}) VALUES({1})");
            Parameters.Add(new DataParameter("paramKey", DbType.String, "ApplicationFilesPath"));
            Parameters.Add(new DataParameter("paramValue", DbType.String, @"C:\VELMETRA"));
            Parameters.Add(new DataParameter("paramCategory", DbType.String, Parameter.ParameterCategories.System.ToString()));
            ExecuteNonQuery();
            InitializeQuery("INSERT INTO [Parametres]({0}) VALUES({1})");
            Parameters.Add(new DataParameter("paramKey", DbType.String, "URLServerUpdate"));
            Parameters.Add(new DataParameter("paramValue", DbType.String, "https://www.transcription-vendor.example/update/"));
            Parameters.Add(new DataParameter("paramCategory", DbType.String, Parameter.ParameterCategories.System.ToString()));
            ExecuteNonQuery();
            InitializeQuery("INSERT INTO [Parametres]({0}) VALUES({1})");
            Parameters.Add(new DataParameter("paramKey", DbType.String, "URLServiceLicence"));
            Parameters.Add(new DataParameter("paramValue", DbType.String, "https://www.transcription-vendor.example/webservices/licence.php"));
            Parameters.Add(new DataParameter("paramCategory", DbType.String, Parameter.ParameterCategories.System.ToString()));
            ExecuteNonQuery();
            InitializeQuery("INSERT INTO [Parametres]({0}) VALUES({1})");
            Parameters.Add(new DataParameter("paramKey", DbType.String, "LoopingBackgroundColor"));
            Parameters.Add(new DataParameter("paramValue", DbType.String, "#FFC2C2FF"));
            Parameters.Add(new DataParameter("paramCategory", DbType.String, Parameter.ParameterCategories.Editor.ToString()));
            ExecuteNonQuery();
            
            // The column must exist before the display-name updates below can set it.
            InitializeQuery(@"ALTER TABLE [Parametres] ADD paramDisplayName nvarchar(255) NULL");
            ExecuteNonQuery();

            InitializeQuery(@"UPDATE [Parametres] SET paramCategory='System' WHERE paramKey='ScoreCorrect'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramCategory='System' WHERE paramKey='ScoreIncorrect'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramCategory='System' WHERE paramKey='ApplicationFilesPath'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramCategory='System' WHERE paramKey='URLServerUpdate'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramCategory='System' WHERE paramKey='URLServiceLicence'");
            ExecuteNonQuery();

            // The doubled quote is how a single quote is written inside an SQL string literal.
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Largeur minimum de l''écran' WHERE paramKey='MinWidth'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Hauteur minimum de l''écran' WHERE paramKey='MinHeight'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Adresse email principale par défaut' WHERE paramKey='AdresseMailPrincipale'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Adresse email secondaire par défaut' WHERE paramKey='AdresseMailSecondaire'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Nombre de secondes en avance rapide' WHERE paramKey='NbSeconceAvanceRapide'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Nombre de secondes en retour rapide' WHERE paramKey='NbSeconceRetourRapide'");
            ExecuteNonQuery();

            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Nombre de secondes avant la lecture en boucle' WHERE paramKey='NbSecondeAvantLectureBoucle'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Nombre de secondes après la lecture en boucle' WHERE paramKey='NbSecondeApresLectureBoucle'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Fréquence d''enregistrement du texte (en secondes)' WHERE paramKey='TimerSaves'");
            ExecuteNonQuery();

            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Lecture depuis le début du segment' WHERE paramKey='LecteurLecture'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Pause' WHERE paramKey='LecteurPause'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Enregistrer' WHERE paramKey='EditeurEnregistrer'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Zoom -' WHERE paramKey='EditeurZoomMoins'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Zoom +' WHERE paramKey='EditeurZoomPlus'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Zoom réinitialisation' WHERE paramKey='EditeurZoomComplet'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Rechercher / Remplacer' WHERE paramKey='EditeurRechercherRemplacer'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Retour rapide' WHERE paramKey='LecteurRetourRapide'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Avance rapide' WHERE paramKey='LecteurAvanceRapide'");
            ExecuteNonQuery();
            InitializeQuery(@"UPDATE [Parametres] SET paramDisplayName='Lecture depuis la position du curseur' WHERE paramKey='LecteurLectureDepuisCurseur'");
            ExecuteNonQuery();

            // Removes keys that are no longer used, through the Parametres table class.
            Parametres_Access Parametres = new Parametres_Access();
            Parametres.delete("TempPath");
            Parametres.delete("ProjectPath");
            Parametres.delete("ArchivesPath");
            Parametres.delete("TempsEnregistrementXML");
            Parametres.delete("EditeurRechercher");

            // Contact rows are copied as text. This does not go through Contact_Access.Insert,
            // which would empty the table for each row.
            OleDbDataAdapter dbAdapter2 = new OleDbDataAdapter("SELECT * FROM [Contact]", connection);
            DataTable dtb2 = new DataTable();
            dbAdapter2.Fill(dtb2);
            foreach (DataRow dtr in dtb2.Rows)
            {
                InitializeQuery("INSERT INTO [Contact]({0}) VALUES({1})");
                Parameters.Add(new DataParameter("CodeContact", DbType.String, dtr["CodeContact"]));
                Parameters.Add(new DataParameter("Nom", DbType.String, dtr["Nom"]));
                Parameters.Add(new DataParameter("Prenom", DbType.String, dtr["Prenom"]));
                Parameters.Add(new DataParameter("PosteTravail", DbType.String, dtr["PosteTravail"]));
                ExecuteNonQuery();
            }
            // NiveauVolume goes through the Double comma-to-dot rewrite, and the Boolean columns
            // become 1, 0 or NULL.
            OleDbDataAdapter dbAdapter3 = new OleDbDataAdapter("SELECT * FROM [FichierAudio]", connection);
            DataTable dtb3 = new DataTable();
            dbAdapter3.Fill(dtb3);
            foreach (DataRow dtr in dtb3.Rows)
            {
                InitializeQuery("INSERT INTO [FichierAudio]({0}) VALUES({1})");
                Parameters.Add(new DataParameter("Reference", DbType.String, dtr["Reference"]));
                Parameters.Add(new DataParameter("Nom", DbType.String, dtr["Nom"]));
                Parameters.Add(new DataParameter("Avancement", DbType.String, dtr["Avancement"]));
                Parameters.Add(new DataParameter("IdJob", DbType.String, dtr["IdJob"]));
                Parameters.Add(new DataParameter("NiveauVolume", DbType.Double, dtr["NiveauVolume"]));
                Parameters.Add(new DataParameter("TraitementAnnule", DbType.Boolean, dtr["TraitementAnnule"]));
                Parameters.Add(new DataParameter("TraitementEnErreur", DbType.Boolean, dtr["TraitementEnErreur"]));
                Parameters.Add(new DataParameter("NumeroDePiste", DbType.String, dtr["NumeroDePiste"]));
                Parameters.Add(new DataParameter("InclureBondeSon", DbType.Boolean, dtr["InclureBondeSon"]));
                Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, dtr["ReferenceProjet"]));
                Parameters.Add(new DataParameter("FichierOriginal", DbType.String, dtr["FichierOriginal"]));
                ExecuteNonQuery();
            }
            OleDbDataAdapter dbAdapter4 = new OleDbDataAdapter("SELECT * FROM [FichierTranscription]", connection);
            DataTable dtb4 = new DataTable();
            dbAdapter4.Fill(dtb4);
            foreach (DataRow dtr in dtb4.Rows)
            {
                InitializeQuery("INSERT INTO [FichierTranscription]({0}) VALUES({1})");
                Parameters.Add(new DataParameter("Nom", DbType.String, dtr["Nom"]));
                Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, dtr["ReferenceProjet"]));
                Parameters.Add(new DataParameter("IdJob", DbType.String, dtr["IdJob"]));
                Parameters.Add(new DataParameter("Avancement", DbType.String, dtr["Avancement"]));
                Parameters.Add(new DataParameter("Final", DbType.Boolean, dtr["Final"]));
                ExecuteNonQuery();
            }
            // Ordre is Int64, so it is written without quotes.
            OleDbDataAdapter dbAdapter5 = new OleDbDataAdapter("SELECT * FROM [Fusion]", connection);
            DataTable dtb5 = new DataTable();
            dbAdapter5.Fill(dtb5);
            foreach (DataRow dtr in dtb5.Rows)
            {
                InitializeQuery("INSERT INTO [Fusion]({0}) VALUES({1})");
                Parameters.Add(new DataParameter("Ordre", DbType.Int64, dtr["Ordre"]));
                Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, dtr["ReferenceProjet"]));
                Parameters.Add(new DataParameter("IdJob", DbType.String, dtr["IdJob"]));
                Parameters.Add(new DataParameter("IDJobFusion", DbType.String, dtr["IDJobFusion"]));
                ExecuteNonQuery();
            }
            // NombreIntervention is Int32 and written bare; the Boolean column becomes 1 or 0.
            OleDbDataAdapter dbAdapter6 = new OleDbDataAdapter("SELECT * FROM [Locuteur]", connection);
            DataTable dtb6 = new DataTable();
            dbAdapter6.Fill(dtb6);
            foreach (DataRow dtr in dtb6.Rows)
            {
                InitializeQuery("INSERT INTO [Locuteur]({0}) VALUES({1})");
                Parameters.Add(new DataParameter("Nom", DbType.String, dtr["Nom"]));
                Parameters.Add(new DataParameter("Prenom", DbType.String, dtr["Prenom"]));
                Parameters.Add(new DataParameter("Civilite", DbType.String, dtr["Civilite"]));
                Parameters.Add(new DataParameter("Fonction", DbType.String, dtr["Fonction"]));
                Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, dtr["ReferenceProjet"]));
                Parameters.Add(new DataParameter("NombreIntervention", DbType.Int32, dtr["NombreIntervention"]));
                Parameters.Add(new DataParameter("EstLocuteurSrap", DbType.Boolean, dtr["EstLocuteurSrap"]));
                Parameters.Add(new DataParameter("NomOriginelSrap", DbType.String, dtr["NomOriginelSrap"]));
                Parameters.Add(new DataParameter("NomAffecteSrap", DbType.String, dtr["NomAffecteSrap"]));
                ExecuteNonQuery();
            }
            // Dates are reformatted to text because they are bound as String parameters.
            OleDbDataAdapter dbAdapter7 = new OleDbDataAdapter("SELECT * FROM [Projet]", connection);
            DataTable dtb7 = new DataTable();
            dbAdapter7.Fill(dtb7);
            foreach (DataRow dtr in dtb7.Rows)
            {
                InitializeQuery("INSERT INTO [Projet]({0}) VALUES({1})");
                Parameters.Add(new DataParameter("Reference", DbType.String, dtr["Reference"]));
                Parameters.Add(new DataParameter("EstModele", DbType.Boolean, dtr["EstModele"]));
                Parameters.Add(new DataParameter("Titre", DbType.String, dtr["Titre"]));
                Parameters.Add(new DataParameter("Description", DbType.String, dtr["Description"]));
                Parameters.Add(new DataParameter("DateCreation", DbType.String, ConvertToDateTimeFormat(dtr["DateCreation"])));
                Parameters.Add(new DataParameter("DateModification", DbType.String, ConvertToDateTimeFormat(dtr["DateModification"])));
                Parameters.Add(new DataParameter("OptionMailAlerte", DbType.Boolean, dtr["OptionMailAlerte"]));
                Parameters.Add(new DataParameter("MailAlertePrincipal", DbType.String, dtr["MailAlertePrincipal"]));
                Parameters.Add(new DataParameter("MailAlerteSecondaire", DbType.String, dtr["MailAlerteSecondaire"]));
                Parameters.Add(new DataParameter("DureeAvantArchivage", DbType.Int32, dtr["DureeAvantArchivage"]));
                Parameters.Add(new DataParameter("Avancement", DbType.String, dtr["Avancement"]));
                Parameters.Add(new DataParameter("CommentaireValidation", DbType.String, dtr["CommentaireValidation"]));
                Parameters.Add(new DataParameter("DernierePositionLecture", DbType.Double, dtr["DernierePositionLecture"]));
                // Every copied project starts unlocked, whatever the source row holds.
                Parameters.Add(new DataParameter("IsLocked", DbType.Boolean, false));
                Parameters.Add(new DataParameter("NomValidateur", DbType.String, dtr["NomValidateur"]));
                Parameters.Add(new DataParameter("PrenomValidateur", DbType.String, dtr["PrenomValidateur"]));
                Parameters.Add(new DataParameter("DateValidation", DbType.String, ConvertToDateTimeFormat(dtr["DateValidation"])));
                ExecuteNonQuery();
            }

            // Runs last, so the version marker changes only after every earlier step has
            // completed.
            InitializeQuery(@"UPDATE [Parametres] SET paramValue='2.2.0.0' WHERE paramKey='DbVersion'");
            ExecuteNonQuery();
        }
    }
}
