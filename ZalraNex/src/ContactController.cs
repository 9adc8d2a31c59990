/*
 * Thin wrapper over a Contact_Access object: getContact returns whatever SelectUnElement yields
 * (Context.CurrentContact uses it), and Insert forwards a contact's code, names and PosteTravail,
 * ignoring null.
 */
using PridaTec;
using PrilaDor;

namespace ZalraNex
{
    public class ContactController
    {
        private Contact_Access _dataManager;

        public ContactController()
        {
            this._dataManager = new Contact_Access();
        }

        public Contact getContact()
        {
            return this._dataManager.SelectUnElement();
        }

        public void Insert(Contact ContactToInsert)
        {
            if (ContactToInsert != null)
            {
                this._dataManager.Insert(ContactToInsert.CodeContact, ContactToInsert.Nom, ContactToInsert.Prenom, ContactToInsert.PosteTravail);
            }
        }

    }
}
