/*
 * Reads and writes rows of the [Projet] table through the query helpers inherited from DataBase,
 * turning each row into a Projet and each Projet back into parameters. Every public method follows
 * the same order: InitializeQuery sets the SQL, Parameters.Add is called once per "?" in the order
 * the placeholders appear, then ExecuteReader, ExecuteScalar or ExecuteNonQuery runs it. The
 * select methods share the private LoadFromDb pair to build their lists. Insert and Update first
 * pass the object through InitProject so that no string field is sent as null.
 */
using System.Collections.Generic;
using PridaTec;
using System.Data;
using System.Data.OleDb;

namespace PrilaDor
{
    public class Projet_Access : DataBase
    {
        public Projet_Access()
            : base()
        {
        }

        /// <summary>
        /// Runs the query already set up by the caller and maps every row the reader yields into a
        /// Projet, keeping the order given by the SQL's ORDER BY. With no matching rows the list is
        /// returned empty, not null.
        /// </summary>
        private List<Projet> LoadFromDb()
        {
            List<Projet> listResultat = new List<Projet>();
            foreach (OleDbDataReader reader in ExecuteReader())
                listResultat.Add(LoadFromDb(reader));

            return listResultat;
        }

        /// <summary>
        /// Copies one row into a new Projet, column by column, through ConvertFromDBVal. The date
        /// columns are read as strings and reformatted by ConvertFromDateTimeFormat.
        /// </summary>
        private Projet LoadFromDb(OleDbDataReader Element)
        {
            Projet createdProject = new Projet();

            createdProject.ReferenceP = ConvertFromDBVal<string>(Element["Reference"]);
            createdProject.EstModeleP = ConvertFromDBVal<bool>(Element["EstModele"]);
            createdProject.EstSecuriseP = ConvertFromDBVal<bool>(Element["EstSecurise"]);
            createdProject.TitreP = ConvertFromDBVal<string>(Element["Titre"]);
            createdProject.DescriptionP = ConvertFromDBVal<string>(Element["Description"]);
            createdProject.DateCreationP = ConvertFromDateTimeFormat(ConvertFromDBVal<string>(Element["DateCreation"]));
            createdProject.DateModificationP = ConvertFromDateTimeFormat(ConvertFromDBVal<string>(Element["DateModification"]));
            createdProject.OptionMailAlerteP = ConvertFromDBVal<bool>(Element["OptionMailAlerte"]);
            createdProject.MailAlertePrincipalP = ConvertFromDBVal<string>(Element["MailAlertePrincipal"]);
            createdProject.MailAlerteSecondaireP = ConvertFromDBVal<string>(Element["MailAlerteSecondaire"]);
            createdProject.DureeAvantArchivageP = ConvertFromDBVal<int>(Element["DureeAvantArchivage"]);
            // The stored state text must equal one of the eight names below exactly. Any other
            // value, including an empty one, stops the load with an exception, so a single bad row
            // makes the whole select fail.
            switch (ConvertFromDBVal<string>(Element["Avancement"]))
            {
                case ("CollecteBandesEnAttente"):
                    createdProject.AvancementP = AvancementProjet.CollecteBandesEnAttente;
                    break;

                case ("CollecteBandesExecutee"):
                    createdProject.AvancementP = AvancementProjet.CollecteBandesExecutee;
                    break;

                case ("SrapEnCours"):
                    createdProject.AvancementP = AvancementProjet.SrapEnCours;
                    break;

                case ("FiabilisationEnAttente"):
                    createdProject.AvancementP = AvancementProjet.FiabilisationEnAttente;
                    break;

                case ("FiabilisationEnCours"):
                    createdProject.AvancementP = AvancementProjet.FiabilisationEnCours;
                    break;

                case ("FiabilisationTerminee"):
                    createdProject.AvancementP = AvancementProjet.FiabilisationTerminee;
                    break;

                case ("ASupprimer"):
                    createdProject.AvancementP = AvancementProjet.ASupprimer;
                    break;

                case ("EnIdentification"):
                    createdProject.AvancementP = AvancementProjet.EnIdentification;
                    break;

                default:
                    throw (new System.Exception("Avancement non géré par l'application"));
            }
            createdProject.NomValidateurP = ConvertFromDBVal<string>(Element["NomValidateur"]);
            createdProject.PrenomValidateurP = ConvertFromDBVal<string>(Element["PrenomValidateur"]);
            createdProject.DateValidationP = ConvertFromDateTimeFormat(ConvertFromDBVal<string>(Element["DateValidation"]));
            createdProject.CommentaireValidationP = ConvertFromDBVal<string>(Element["CommentaireValidation"]);
            createdProject.DernierePositionLecture = ConvertFromDBVal<double>(Element["DernierePositionLecture"], typeof(double));

            return (createdProject);
        }

        /// <summary>
        /// Returns every project whose state is not ASupprimer, most recently modified first.
        /// </summary>
        public List<Projet> SelectActives()
        {
            InitializeQuery("SELECT * FROM [Projet] WHERE Avancement<>? ORDER BY DateModification DESC");
            // The enum name is stored as text, so ToString gives the exact value to compare with,
            // for example "ASupprimer".
            Parameters.Add(new DataParameter(DbType.String, AvancementProjet.ASupprimer.ToString()));

            return LoadFromDb();
        }

        /// <summary>
        /// Looks up projects by reference. The result is a list: it is empty when nothing matches
        /// and can hold several rows if references repeat.
        /// </summary>
        public List<Projet> SelectProject(string refProjet)
        {
            InitializeQuery("SELECT * FROM [Projet] WHERE Reference=? ORDER BY DateModification DESC");
            Parameters.Add(new DataParameter(DbType.String, refProjet));

            return LoadFromDb();
        }

        /// <summary>
        /// Returns projects in the given state whose last modification is before DateMax, oldest
        /// creation first.
        /// </summary>
        public List<Projet> SelectByDateMaxAndState(System.DateTime DateMax, AvancementProjet Progress)
        {
            InitializeQuery("SELECT * FROM [Projet] where Avancement=? and DateModification<? ORDER BY DateCreation");
            // Parameters are positional, so this one fills the first "?" (Avancement) and the date
            // fills the second.
            Parameters.Add(new DataParameter(DbType.String, Progress.ToString()));
            // The date is sent as text in the format ConvertToDateTimeFormat produces, the same
            // way it is written on insert and update.
            Parameters.Add(new DataParameter(DbType.String, ConvertToDateTimeFormat(DateMax)));

            return LoadFromDb();
        }

        /// <summary>
        /// Gives the project a new reference, stores it and returns that reference. The caller's
        /// object is also updated, since InitProject and the ReferenceP assignment change it in
        /// place.
        /// </summary>
        public string Insert(Projet ProjectToInsert)
        {
            InitProject(ref ProjectToInsert);

            // References are text but read here as integers so that the next number follows
            // numeric order. For example, a highest reference of 41 gives "42", where a text MAX
            // would rank "9" above "10".
            InitializeQuery("SELECT MAX(CAST(Reference AS INTEGER)) FROM [Projet]");
            object result = ExecuteScalar();

            // An empty table returns no maximum, so the first project gets reference "1".
            if ((result == null) || (result == System.DBNull.Value))
                ProjectToInsert.ReferenceP = "1";
            else
                ProjectToInsert.ReferenceP = (System.Convert.ToInt32(result) + 1).ToString();

            // The {0} and {1} placeholders are left in the SQL text. Each parameter below carries
            // its column name, and that name is what pairs a value with a column here.
            InitializeQuery("INSERT INTO [Projet]({0}) VALUES({1})");
            Parameters.Add(new DataParameter("Reference", DbType.String, ProjectToInsert.ReferenceP));
            Parameters.Add(new DataParameter("EstModele", DbType.Boolean, ProjectToInsert.EstModeleP));
            Parameters.Add(new DataParameter("EstSecurise", DbType.String, ProjectToInsert.EstSecuriseP));
            Parameters.Add(new DataParameter("Titre", DbType.String, ProjectToInsert.TitreP));
            Parameters.Add(new DataParameter("Description", DbType.String, ProjectToInsert.DescriptionP));
            Parameters.Add(new DataParameter("DateCreation", DbType.String, ConvertToDateTimeFormat(ProjectToInsert.DateCreationP)));
            Parameters.Add(new DataParameter("DateModification", DbType.String, ConvertToDateTimeFormat(ProjectToInsert.DateModificationP)));
            Parameters.Add(new DataParameter("OptionMailAlerte", DbType.Boolean, ProjectToInsert.OptionMailAlerteP));
            Parameters.Add(new DataParameter("MailAlertePrincipal", DbType.String, ProjectToInsert.MailAlertePrincipalP));
            Parameters.Add(new DataParameter("MailAlerteSecondaire", DbType.String, ProjectToInsert.MailAlerteSecondaireP));
            Parameters.Add(new DataParameter("DureeAvantArchivage", DbType.Int32, ProjectToInsert.DureeAvantArchivageP));
            Parameters.Add(new DataParameter("Avancement", DbType.String, ProjectToInsert.AvancementP));
            Parameters.Add(new DataParameter("CommentaireValidation", DbType.String, ProjectToInsert.CommentaireValidationP));
            // A new project always starts with reading position 0.0 and unlocked, whatever the
            // object holds.
            Parameters.Add(new DataParameter("DernierePositionLecture", DbType.Double, 0.0));
            Parameters.Add(new DataParameter("IsLocked", DbType.Boolean, false));
            Parameters.Add(new DataParameter("NomValidateur", DbType.String, ProjectToInsert.NomValidateurP));
            Parameters.Add(new DataParameter("PrenomValidateur", DbType.String, ProjectToInsert.PrenomValidateurP));
            Parameters.Add(new DataParameter("DateValidation", DbType.String, ConvertToDateTimeFormat(ProjectToInsert.DateValidationP)));

            ExecuteNonQuery();
            return (ProjectToInsert.ReferenceP);
        }

        /// <summary>
        /// A null reference deletes nothing and runs no query.
        /// </summary>
        public void Delete(string ProjectReference)
        {
            if (ProjectReference == null)
                return;

            InitializeQuery("DELETE FROM [Projet] WHERE Reference=?");
            Parameters.Add(new DataParameter("Reference", DbType.String, ProjectReference));
            ExecuteNonQuery();
        }

        /// <summary>
        /// Changes only the state of one project, given as raw text, and stamps its modification
        /// date with the current time.
        /// </summary>
        public void UpdateWithReferenceAvancement(string Avancement, string Reference)
        {
            InitializeQuery("UPDATE [Projet] SET Avancement=?, DateModification=? WHERE Reference=?");
            Parameters.Add(new DataParameter("Avancement", DbType.String, Avancement));
            // The current time is turned to text first and then passed through
            // ConvertToDateTimeFormat, so it is stored in the same format as the other dates.
            Parameters.Add(new DataParameter("DateModification", DbType.String, ConvertToDateTimeFormat(System.DateTime.Now.ToString())));
            Parameters.Add(new DataParameter("Reference", DbType.String, Reference));
            ExecuteNonQuery();
        }

        /// <summary>
        /// Rewrites every column of the row whose reference matches. A null project is ignored.
        /// </summary>
        public void Update(Projet ProjectToUpdate)
        {

            if (ProjectToUpdate == null)
                return;

            // Replaces null strings with empty ones before they are sent as parameters.
            InitProject(ref ProjectToUpdate);
            // The reading position is nullable. It is defaulted here so that the .Value read
            // further down cannot throw.
            if (ProjectToUpdate.DernierePositionLecture == null)
                ProjectToUpdate.DernierePositionLecture = 0.0;


            // The "?" marks are filled strictly in the order of the Add calls below, so a new
            // column needs its parameter added at the matching position. Reference must stay last
            // because it feeds the WHERE clause.
            InitializeQuery("UPDATE [Projet] SET EstModele=?, EstSecurise=?, Titre=?, Description=?, DateCreation=?, DateModification=?, OptionMailAlerte=?, MailAlertePrincipal=?, MailAlerteSecondaire=?, DureeAvantArchivage=?, Avancement=?, NomValidateur=?, PrenomValidateur=?, DateValidation=?, CommentaireValidation=?, DernierePositionLecture=?, IsLocked=? WHERE Reference=?");
            Parameters.Add(new DataParameter("EstModele", DbType.Boolean, ProjectToUpdate.EstModeleP));
            Parameters.Add(new DataParameter("EstSecurise", DbType.String, ProjectToUpdate.EstSecuriseP));
            Parameters.Add(new DataParameter("Titre", DbType.String, ProjectToUpdate.TitreP));
            Parameters.Add(new DataParameter("Description", DbType.String, ProjectToUpdate.DescriptionP));
            Parameters.Add(new DataParameter("DateCreation", DbType.String, ConvertToDateTimeFormat(ProjectToUpdate.DateCreationP)));
            // DateModification is always set to now, so any value held in the object is ignored.
            Parameters.Add(new DataParameter("DateModification", DbType.String, ConvertToDateTimeFormat(System.DateTime.Now.ToString())));
            Parameters.Add(new DataParameter("OptionMailAlerte", DbType.Boolean, ProjectToUpdate.OptionMailAlerteP));
            Parameters.Add(new DataParameter("MailAlertePrincipal", DbType.String, ProjectToUpdate.MailAlertePrincipalP));
            Parameters.Add(new DataParameter("MailAlerteSecondaire", DbType.String, ProjectToUpdate.MailAlerteSecondaireP));
            Parameters.Add(new DataParameter("DureeAvantArchivage", DbType.Int32, ProjectToUpdate.DureeAvantArchivageP));
            Parameters.Add(new DataParameter("Avancement", DbType.String, ProjectToUpdate.AvancementP));
            Parameters.Add(new DataParameter("NomValidateur", DbType.String, ProjectToUpdate.NomValidateurP));
            Parameters.Add(new DataParameter("PrenomValidateur", DbType.String, ProjectToUpdate.PrenomValidateurP));
            Parameters.Add(new DataParameter("DateValidation", DbType.String, ConvertToDateTimeFormat(ProjectToUpdate.DateValidationP)));
            Parameters.Add(new DataParameter("CommentaireValidation", DbType.String, ProjectToUpdate.CommentaireValidationP));
            Parameters.Add(new DataParameter("DernierePositionLecture", DbType.Double, ProjectToUpdate.DernierePositionLecture.Value));
            // Each update also clears the lock flag.
            Parameters.Add(new DataParameter("IsLocked", DbType.Boolean, false));
            Parameters.Add(new DataParameter("Reference", DbType.String, ProjectToUpdate.ReferenceP));

            ExecuteNonQuery();
        }


        /// <summary>
        /// Normalises the ten string fields of a project, dates included, by replacing null with an
        /// empty string and leaving other values untouched.
        /// </summary>
        private void InitProject(ref Projet ProjectToInit)
        {
            ProjectToInit.TitreP = initChaine(ProjectToInit.TitreP);
            ProjectToInit.DescriptionP = initChaine(ProjectToInit.DescriptionP);
            ProjectToInit.DateCreationP = initChaine(ProjectToInit.DateCreationP);
            ProjectToInit.DateModificationP = initChaine(ProjectToInit.DateModificationP);
            ProjectToInit.MailAlertePrincipalP = initChaine(ProjectToInit.MailAlertePrincipalP);
            ProjectToInit.MailAlerteSecondaireP = initChaine(ProjectToInit.MailAlerteSecondaireP);
            ProjectToInit.NomValidateurP = initChaine(ProjectToInit.NomValidateurP);
            ProjectToInit.PrenomValidateurP = initChaine(ProjectToInit.PrenomValidateurP);
            ProjectToInit.DateValidationP = initChaine(ProjectToInit.DateValidationP);
            ProjectToInit.CommentaireValidationP = initChaine(ProjectToInit.CommentaireValidationP);
        }
        /// <summary>
        /// Returns "" for null and otherwise the same string unchanged.
        /// </summary>
        private string initChaine(string chaine)
        {
            if (chaine == null)
                return ("");
            return (chaine);
        }
    }
}
