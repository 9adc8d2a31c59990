/*
 * Reads and writes speaker rows of the [Locuteur] table through the DataBase base class, and each
 * method follows the same sequence: InitializeQuery, then Parameters.Add in the order of the ?
 * markers, then ExecuteReader or ExecuteNonQuery. SelectByProject ends in the parameterless
 * LoadFromDb, which builds one Locuteur per record through the per-row LoadFromDb. A speaker has
 * no single key here: deletes and updates find it by project reference, Nom and Prenom together.
 * CopyLocuteurs is the one method that writes its values into the SQL text instead of passing
 * parameters.
 */
using PridaTec;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace PrilaDor
{
    public class Locuteur_Access : DataBase
    {
        #region private methods
        /**
         * To get the "select" query and load all speakers from Query result.
         * It will then return a List of speakers for this query.
         */
        private List<Locuteur> LoadFromDb()
        {
            List<Locuteur> LstLocuteurs = new List<Locuteur>();
            // Records become Locuteur objects in reader order, so the list keeps the sort of the
            // query; no matching rows gives an empty list.
            foreach (OleDbDataReader Element in ExecuteReader())
            {
                LstLocuteurs.Add(LoadFromDb(Element));
            }
            return LstLocuteurs;
        }

        /**
         * To get the "Select" Query and load each speakers from the records.
         */
        private Locuteur LoadFromDb(OleDbDataReader Element)
        {
            Locuteur Locuteur = new Locuteur();

            Locuteur.NomL = ConvertFromDBVal<string>(Element["Nom"]);
            Locuteur.PrenomL = ConvertFromDBVal<string>(Element["Prenom"]);
            // Civilite text is matched against the Civilites members; there is no default case, so
            // any other text, or a null, leaves CiviliteL at the value a new Locuteur holds.
            // Insert and Update write it back through Locuteur.Convert.ToString.
            switch (ConvertFromDBVal<string>(Element["Civilite"]))
            {
                case "Madame":
                    {
                        Locuteur.CiviliteL = Locuteur.Civilites.Madame;
                        break;
                    }
                case "Mademoiselle":
                    {
                        Locuteur.CiviliteL = Locuteur.Civilites.Mademoiselle;
                        break;
                    }
                case "Monsieur":
                    {
                        Locuteur.CiviliteL = Locuteur.Civilites.Monsieur;
                        break;
                    }
            }
            Locuteur.FonctionL = ConvertFromDBVal<string>(Element["Fonction"]);
            Locuteur.ReferenceProjetL = ConvertFromDBVal<string>(Element["ReferenceProjet"]);
            // NombreIntervention is the count that UpdateNbIntervention overwrites and that
            // CopyLocuteurs resets to 0 in copied rows.
            Locuteur.NombreIntervention = ConvertFromDBVal<int>(Element["NombreIntervention"]);
            /*SRAP*/
            Locuteur.EstLocuteurSrap = ConvertFromDBVal<bool>(Element["EstLocuteurSrap"]);
            Locuteur.NomOriginelSrap = ConvertFromDBVal<string>(Element["NomOriginelSrap"]);
            Locuteur.NomAffecteSrap = ConvertFromDBVal<string>(Element["NomAffecteSrap"]);

            return Locuteur;
        }
        #endregion

        #region Contructors
        public Locuteur_Access()
            : base()
        { }
        #endregion

        #region Public Methods
        public List<Locuteur> SelectByProject(Projet Project)
        {
            // Speakers of one project, sorted by last name, then by first name for speakers
            // sharing a last name.
            InitializeQuery("SELECT * FROM [Locuteur] WHERE referenceprojet=? ORDER BY nom ASC, prenom ASC");
            Parameters.Add(new DataParameter(DbType.String, Project.ReferenceP));

            return LoadFromDb();
        }
        #region INSERT, UPDATE, DELETE

        public void Insert(Locuteur LocuteurToSave)
        {
            // Column and value lists are left as {0} and {1} placeholders and each parameter
            // carries its column name, as in the other insert methods shown.
            InitializeQuery("INSERT INTO [Locuteur] ({0}) VALUES({1})");
            Parameters.Add(new DataParameter("Nom", DbType.String, LocuteurToSave.NomL));
            Parameters.Add(new DataParameter("Prenom", DbType.String, LocuteurToSave.PrenomL));
            Parameters.Add(new DataParameter("Civilite", DbType.String, Locuteur.Convert.ToString(LocuteurToSave.CiviliteL)));
            Parameters.Add(new DataParameter("Fonction", DbType.String, LocuteurToSave.FonctionL));
            Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, LocuteurToSave.ReferenceProjetL));
            Parameters.Add(new DataParameter("NombreIntervention", DbType.Int32, LocuteurToSave.NombreIntervention));
            /*SRAP*/
            Parameters.Add(new DataParameter("EstLocuteurSrap", DbType.Boolean, LocuteurToSave.EstLocuteurSrap));
            Parameters.Add(new DataParameter("NomOriginelSrap", DbType.String, LocuteurToSave.NomOriginelSrap));
            Parameters.Add(new DataParameter("NomAffecteSrap", DbType.String, LocuteurToSave.NomAffecteSrap));
            ExecuteNonQuery();
        }
        /**
         *  Copies the list of speakers of a project in order to use it in another project
        **/
        public void CopyLocuteurs(string RefOriginalProject, string RefFinalProject)
        {
            // A null reference on either side ends the call with no query run; calling Replace on
            // a null string below would otherwise throw before any SQL is built.
            if (RefOriginalProject == null || RefFinalProject == null)
                return;
            //We need to build this query manually instead of the normal parameterized one, because we are directly copying data from one entry into another
            string Request = "INSERT INTO [Locuteur] (Nom, Prenom, Civilite, Fonction, ReferenceProjet, NombreIntervention, EstLocuteurSrap, NomOriginelSrap, NomAffecteSrap) " +
                        "SELECT Nom, Prenom, Civilite, Fonction, '" + RefFinalProject.Replace("'", "''") + "', 0, 0, NULL, NULL " +
                        "FROM [Locuteur] WHERE ReferenceProjet='" + RefOriginalProject.Replace("'", "''") + "'";

            // For each speaker row of the original project, the statement inserts a copy with the
            // same Nom, Prenom, Civilite and Fonction, the final reference as ReferenceProjet,
            // NombreIntervention and EstLocuteurSrap set to 0 and both SRAP names NULL. Single
            // quotes in the references are doubled so each stays one SQL string literal: a
            // reference A'B becomes 'A''B'. No parameters are added, and an original project with
            // no speakers inserts nothing.
            InitializeQuery(Request);
            ExecuteNonQuery();
        }

        public void DeleteByProject(string ProjectReference)
        {
            // A null reference returns without touching the table.
            if (ProjectReference == null)
                return;
            InitializeQuery("DELETE FROM [Locuteur] WHERE ReferenceProjet=?");
            Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, ProjectReference));
            ExecuteNonQuery();
        }

        public void Delete(string ReferenceProjet, string Nom, string Prenom)
        {
            // Matches project, last name and first name together, so a speaker with the same names
            // in another project is kept, while identical rows within this project would all be
            // deleted.
            InitializeQuery("DELETE FROM [Locuteur] WHERE ReferenceProjet=? AND Nom=? AND Prenom=?");
            Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, ReferenceProjet));
            Parameters.Add(new DataParameter("Nom", DbType.String, Nom));
            Parameters.Add(new DataParameter("Prenom", DbType.String, Prenom));
            ExecuteNonQuery();
        }

        public void Update(Locuteur LocuteurToSave, string NomOld, string PrenomOld)
        {
            // The SET values come from LocuteurToSave while Nom and Prenom in the WHERE come from
            // NomOld and PrenomOld, so a renamed speaker is found under its previous names.
            // ReferenceProjet and EstLocuteurSrap appear only in the WHERE: they are never changed
            // and must equal the stored values, or no row is updated. NombreIntervention and
            // NomAffecteSrap are left as they are. The nine Add calls follow the nine ? markers in
            // order.
            InitializeQuery("UPDATE [Locuteur] SET Nom=?, Prenom=?, Fonction=?, Civilite=?, NomOriginelSrap=? WHERE ReferenceProjet=? AND Nom=? AND Prenom=? AND EstLocuteurSrap=?");
            Parameters.Add(new DataParameter("Nom", DbType.String, LocuteurToSave.NomL));
            Parameters.Add(new DataParameter("Prenom", DbType.String, LocuteurToSave.PrenomL));
            Parameters.Add(new DataParameter("Fonction", DbType.String, LocuteurToSave.FonctionL));
            Parameters.Add(new DataParameter("Civilite", DbType.String, Locuteur.Convert.ToString(LocuteurToSave.CiviliteL)));
            Parameters.Add(new DataParameter("NomOriginelSrap", DbType.String, LocuteurToSave.NomOriginelSrap));
            Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, LocuteurToSave.ReferenceProjetL));
            Parameters.Add(new DataParameter("NomOld", DbType.String, NomOld));
            Parameters.Add(new DataParameter("PrenomOld", DbType.String, PrenomOld));
            Parameters.Add(new DataParameter("EstLocuteurSrap", DbType.Boolean, LocuteurToSave.EstLocuteurSrap));
            ExecuteNonQuery();
        }

        public void UpdateNbIntervention(int NombreIntervention , string Nom , string Prenom ,string ReferenceProjet)
        {
            // Overwrites the stored count with the given value rather than adding to it; the row
            // is found by last name, first name and project.
            InitializeQuery("UPDATE [Locuteur] SET NombreIntervention=? WHERE Nom=? AND Prenom=? AND ReferenceProjet=?");
            Parameters.Add(new DataParameter("NombreIntervention", DbType.Int32, NombreIntervention));
            Parameters.Add(new DataParameter("Nom", DbType.String, Nom));
            Parameters.Add(new DataParameter("Prenom", DbType.String, Prenom));
            Parameters.Add(new DataParameter("ReferenceProjet", DbType.String, ReferenceProjet));
            ExecuteNonQuery();
        }
        #endregion
        #endregion
    }
}
