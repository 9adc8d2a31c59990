/*
 * Keeps the Contact table down to one row. Insert empties the table and then adds a single
 * contact, and SelectUnElement reads back the first row as a Contact, or returns null when the
 * table is empty.
 */
using System;
using PridaTec;
using System.Data;

namespace PrilaDor
{
    public class Contact_Access : DataBase
    {
        public Contact_Access() : base() { }

        public Contact SelectUnElement()
        {
            Contact contact = null;
            InitializeQuery("SELECT TOP(1) * FROM [Contact]");
            foreach (System.Data.OleDb.OleDbDataReader dbRdr in ExecuteReader())
            {
                contact = new Contact();
                contact.CodeContact = ConvertFromDBVal<string>(dbRdr["CodeContact"]);
                contact.Nom = ConvertFromDBVal<string>(dbRdr["Nom"]);
                contact.Prenom = ConvertFromDBVal<string>(dbRdr["Prenom"]);
                contact.PosteTravail = ConvertFromDBVal<string>(dbRdr["PosteTravail"]);
                // Leaving the loop disposes the ExecuteReader iterator, which closes the reader
                // and its connection after the first row.
                break;
            }
            return contact;
        }

        public void Delete()
        {
            InitializeQuery("DELETE FROM [Contact]");
            ExecuteNonQuery();
        }

        public void Insert(string code, string nom, string prenom, string posteTravail)
        {
            // Removing every row first leaves the table holding only this contact once the insert
            // succeeds.
            Delete();
            // ExecuteNonQuery fills {0} with the parameter names in the order they are added
            // below, and {1} with one value marker for each of them.
            InitializeQuery("INSERT INTO [Contact]({0}) VALUES({1})");
            Parameters.Add(new DataParameter("CodeContact", DbType.String, code));
            Parameters.Add(new DataParameter("Nom", DbType.String, nom));
            Parameters.Add(new DataParameter("Prenom", DbType.String, prenom));
            Parameters.Add(new DataParameter("PosteTravail", DbType.String, posteTravail));
            ExecuteNonQuery();
        }
    }
}
