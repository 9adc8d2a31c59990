/*
 * Reads and writes rows of the [FichierAudio] table through the DataBase base class, and each
 * public method follows the same sequence: InitializeQuery sets the SQL, Parameters.Add supplies
 * the values, then ExecuteReader or ExecuteNonQuery runs it. The select methods all end in the
 * parameterless LoadFromDb, which walks the reader and passes each record to the per-row
 * LoadFromDb to build a FichierAudio for the AudioFiles result. Progress is stored as text equal
 * to an AvancementFichierAudio member name, which is why the selects pass enum ToString values and
 * the loader switches on the same strings. Updates and deletes, except DeleteRef, find rows by
 * their Nom column.
 */
using PridaTec;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace PrilaDor
{
    public class FichierAudio_Access : DataBase
    {
        #region private methods
        /**
         * To get the "select" query and load all Fichier Audio from Query result.
         * It wiil then return a List of Fichier Audio for this query.
         */
        private AudioFiles LoadFromDb()
        {
            AudioFiles ListFichierAudio = new AudioFiles();
            // Adds one FichierAudio per record, in the order the reader returns them, so the ORDER
            // BY of the initialized query decides the list order; a query matching no rows gives
            // an empty list, not null.
            foreach (OleDbDataReader Element in ExecuteReader())
            {
                ListFichierAudio.Add(LoadFromDb(Element));
            }
            return ListFichierAudio;
        }
        /**
         * To get the "Select" Query and load each Fichier Audio from the records.
         */
        private FichierAudio LoadFromDb(OleDbDataReader Element)
        {
            FichierAudio FichierAudio = new FichierAudio();

            // Each column is read by name, so any query used with this loader must return every
            // column read below; the select methods here use SELECT * for that.
            FichierAudio.ReferenceFA = ConvertFromDBVal<string>(Element["Reference"]);
            FichierAudio.NomFA = ConvertFromDBVal<string>(Element["Nom"]);
            FichierAudio.ReferenceProjetFA = ConvertFromDBVal<string>(Element["ReferenceProjet"]);
            FichierAudio.FichierOriginal = ConvertFromDBVal<string>(Element["FichierOriginal"]);

            // The stored Avancement text is matched against the member names; there is no default
            // case, so text that matches none of them, or a null, leaves AvancementFA at whatever
            // value a new FichierAudio holds.
            switch (ConvertFromDBVal<string>(Element["Avancement"]))
            {
                case "TranscriptionEnCours":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.TranscriptionEnCours;
                        break;
                    }
                case "TranscriptionTerminee":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.TranscriptionTerminee;
                        break;
                    }
                case "TransferFTPEnAttente":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.TransferFTPEnAttente;
                        break;
                    }
                case "TransfertFTPEnCours":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.TransfertFTPEnCours;
                        break;
                    }
                case "TransfertFTPEnPause":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.TransfertFTPEnPause;
                        break;
                    }
                case "TransfertFTPTerminé":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.TransfertFTPTerminé;
                        break;
                    }
                case "CreationFusion":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.CreationFusion;
                        break;
                    }
                case "Maintenance":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.Maintenance;
                        break;
                    }
                case "TransfertFTPAnnulé":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.TransfertFTPAnnulé;
                        break;
                    }
                case "EnIdentification":
                    {
                        FichierAudio.AvancementFA = AvancementFichierAudio.EnIdentification;
                        break;
                    }
            }

            FichierAudio.IdJobFA = ConvertFromDBVal<string>(Element["IdJob"]);
            FichierAudio.NiveauVolumeFA = ConvertFromDBVal<float>(Element["NiveauVolume"], typeof(float));
            FichierAudio.TraitementAnnule = ConvertFromDBVal<bool>(Element["TraitementAnnule"]);
            FichierAudio.TraitementEnErreur = ConvertFromDBVal<bool>(Element["TraitementEnErreur"]);
            FichierAudio.NumeroPiste = ConvertFromDBVal<int>(Element["NumeroDePiste"], typeof(Int32));
            FichierAudio.InclureBondeSon = ConvertFromDBVal<bool>(Element["InclureBondeSon"]);

            // HautParleurFA and SoloFA are not read from any column, so every loaded file starts
            // with HautParleurFA true and SoloFA false, whatever they were before it was saved.
            FichierAudio.HautParleurFA = true;
            FichierAudio.SoloFA = false; 

            return FichierAudio;
        }
        #endregion
        
        #region Contructors
        public FichierAudio_Access()
            : base()
        {
        }
        #endregion

        #region Public Methods
        #region SELECT
        public AudioFiles SelectByProject(Projet Project)
        {
            // Lists the files of one project, matched on its ReferenceP and sorted by name; the
            // single ? is filled by the one parameter added next.
            InitializeQuery("SELECT * FROM [FichierAudio] WHERE referenceprojet=? ORDER BY nom ASC");
            Parameters.Add(new DataParameter(DbType.String, Project.ReferenceP));

            return LoadFromDb();
        }

        public AudioFiles SelectCurrentRunningFiles()
        {
            // Keeps files in any of five progress states: the four FTP transfer states (waiting,
            // running, paused, finished) and TranscriptionEnCours; rows in TranscriptionTerminee,
            // CreationFusion, Maintenance, TransfertFTPAnnulé or EnIdentification are left out.
            // The ? markers are positional, so the five Add calls fill them in order, and because
            // each value is an enum member name it matches the text LoadFromDb switches on.
            InitializeQuery("SELECT * FROM [FichierAudio] WHERE Avancement=? OR Avancement=? OR Avancement=? OR Avancement=? OR Avancement=? ORDER BY nom ASC");
            Parameters.Add(new DataParameter(DbType.String, AvancementFichierAudio.TransferFTPEnAttente.ToString()));
            Parameters.Add(new DataParameter(DbType.String, AvancementFichierAudio.TransfertFTPEnCours.ToString()));
            Parameters.Add(new DataParameter(DbType.String, AvancementFichierAudio.TransfertFTPEnPause.ToString()));
            Parameters.Add(new DataParameter(DbType.String, AvancementFichierAudio.TransfertFTPTerminé.ToString()));
            Parameters.Add(new DataParameter(DbType.String, AvancementFichierAudio.TranscriptionEnCours.ToString()));

            return LoadFromDb();
        }

        public AudioFiles SelectAll()
        {
            // No filter and no ORDER BY, so the list comes back in whatever order the database
            // returns the rows.
            InitializeQuery("SELECT * FROM [FichierAudio]");
            return LoadFromDb();
        }
        #endregion

        #region INSERT, UPDATE, DELETE
        public void InsertFichierAudio(string Reference, 
                                       string Nom,
                                       string Avancement,
                                       string IdJob,
                                       float NiveauVolume,
                                       bool TraitementAnnule,
                                       bool TraitementEnErreur,
                                       int NumeroDePiste,
                                       bool InclureBondeSon,
                                       string ReferenceProjet,
                                       string FichierOriginal)
        {
            // Unlike the ? queries, the column list and the value list are left as {0} and {1}
            // placeholders and every parameter below carries its column name. Avancement is stored
            // as given, so a caller must pass an AvancementFichierAudio member name for LoadFromDb
            // to recognise it when the row is read back.
            InitializeQuery("INSERT INTO [FichierAudio]({0}) VALUES({1})");
            Parameters.Add(new DataParameter("Reference", DbType.String, Reference));
            Parameters.Add(new DataParameter("Nom", DbType.String, Nom));
            Parameters.Add(new DataParameter("Avancement", DbType.String, Avancement));
            Parameters.Add(new DataParameter("IdJob", DbType.String, IdJob));
            Parameters.Add(new DataParameter("NiveauVolume", DbType.Double, NiveauVolume));
            Parameters.Add(new DataParameter("TraitementAnnule", DbType.Boolean, TraitementAnnule));
            Parameters.Add(new DataParameter("TraitementEnErreur", DbType.Boolean, TraitementEnErreur));
            Parameters.Add(new DataParameter("NumeroDePiste", DbType.String, NumeroDePiste));
            Parameters.Add(new DataParameter("InclureBondeSon", DbType.Boolean, InclureBondeSon));
            Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, ReferenceProjet));
            Parameters.Add(new DataParameter("FichierOriginal", DbType.String, FichierOriginal));

            ExecuteNonQuery();
        }
        /**
         * Delete an audio file with its Name
         * @param : AudioFileName : string. 
         */
        public void Delete(string AudioFileName)
        {
            // Removes every row whose Nom equals the given name, in any project, since no project
            // reference is part of the condition.
            InitializeQuery("DELETE FROM [FichierAudio] WHERE Nom=?");
            Parameters.Add(new DataParameter("Nom", DbType.String, AudioFileName));
            ExecuteNonQuery();
        }

        public void DeleteRef(string ProjectReference)
        {
            // Removes all audio file rows of one project; a reference with no rows deletes
            // nothing.
            InitializeQuery("DELETE FROM [FichierAudio] WHERE ReferenceProjet=?");
            Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, ProjectReference));
            ExecuteNonQuery();
        }

        public void UpdateProgress(string Avancement, string NomFA)
        {
            // Sets the progress text of every row named NomFA. The two Add calls follow the order
            // of the ? markers, value first then name; swapping them would write the file name
            // into Avancement and look for a row named after the progress state.
            InitializeQuery("UPDATE [FichierAudio] set Avancement=? WHERE Nom=?");
            Parameters.Add(new DataParameter("Avancement", DbType.String, Avancement));
            Parameters.Add(new DataParameter("Nom", DbType.String, NomFA));
            ExecuteNonQuery();
        }

        public void UpdateTraitementEnErreur(int TraitementEnErreur, string Nom)
        {
            // Same pattern as UpdateProgress: the new value is added first, then the Nom that
            // selects the rows.
            InitializeQuery("UPDATE [FichierAudio] set TraitementEnErreur=? WHERE Nom=?");
            Parameters.Add(new DataParameter("TraitementEnErreur", DbType.String, TraitementEnErreur));
            Parameters.Add(new DataParameter("Nom", DbType.String, Nom));
            ExecuteNonQuery();
        }

        public void UpdateIdJob(string IdJob, string Nom)
        {
            // Stores the job identifier for every row with this Nom; value first, then name, as
            // the ? markers require.
            InitializeQuery("UPDATE [FichierAudio] set IdJob=? WHERE Nom=?");
            Parameters.Add(new DataParameter("IdJob", DbType.String, IdJob));
            Parameters.Add(new DataParameter("Nom", DbType.String, Nom));
            ExecuteNonQuery();
        }

        public void updateNiveauVolume(float NiveauVolume, string Nom)
        {
            // NiveauVolume arrives as a float and is sent as a double parameter, the same type the
            // insert uses for this column.
            InitializeQuery("UPDATE [FichierAudio] set NiveauVolume=? WHERE Nom=?");
            Parameters.Add(new DataParameter("NiveauVolume", DbType.Double, NiveauVolume));
            Parameters.Add(new DataParameter("Nom", DbType.String, Nom));
            ExecuteNonQuery();
        }

        public void updateNumeroDePiste(int NumeroDePiste, string Nom)
        {
            InitializeQuery("UPDATE [FichierAudio] set NumeroDePiste=? WHERE Nom=?");
            Parameters.Add(new DataParameter("NumeroDePiste", DbType.String, NumeroDePiste));
            Parameters.Add(new DataParameter("Nom", DbType.String, Nom));
            ExecuteNonQuery();
        }

        /**
         * Used when a tentative or a canel is made. 
         * @param InclureBonde : bool.
         * @param IsTraitementAnnule : bool.
         * @param Nom : string
         */
        public void UpdateInclureBondeSon(bool InclureBonde, bool IsTraitementAnnule, string Nom)
        {
            // Writes InclureBondeSon and TraitementAnnule in one statement, so both flags change
            // together for the rows named Nom; the three Add calls follow the three ? markers in
            // order.
            InitializeQuery("UPDATE [FichierAudio] set InclureBondeSon=?, TraitementAnnule=? WHERE Nom=?");
            Parameters.Add(new DataParameter("InclureBondeSon", DbType.Boolean, InclureBonde));
            Parameters.Add(new DataParameter("TraitementAnnule", DbType.Boolean, IsTraitementAnnule));
            Parameters.Add(new DataParameter("Nom", DbType.String, Nom));
            ExecuteNonQuery();
        }
        #endregion
        #endregion
    }
}
