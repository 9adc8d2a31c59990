/*
 * Checks an XML file against the schemas it references or contains inline. Validate reads the
 * whole document and records every schema error reported through ValidationCallBack and any
 * exception message, such as a missing file or malformed XML. It returns whether none occurred.
 * GetErrors then gives the messages from the latest call.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Schema;

namespace PridaTec
{
    public class ValidateXML
    {
        private ArrayList errors = new ArrayList();
        private string fileName;
        private bool bValid;

        public ValidateXML(string fileName)
        {

            this.fileName = fileName;
            bValid = true;
        }

        public ValidateXML()
        {
            bValid = true;
        }

        /// <summary>
        /// Returns the live list, not a copy, so the next Validate call clears whatever a caller
        /// still holds.
        /// </summary>
        public ArrayList GetErrors()
        {
            return (errors);
        }

        public bool Validate(string fileName)
        {
            XmlReader r = null;
            // Each call resets the flag and the list, so results from an earlier file do not carry
            // over.
            bValid = true;
            errors.Clear();
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation | XmlSchemaValidationFlags.ProcessInlineSchema;
                settings.ValidationEventHandler +=
                    new ValidationEventHandler(this.ValidationCallBack);
                r = XmlReader.Create(fileName, settings);
                // The loop body is empty because validation happens as the reader advances.
                // Reading to the end is what raises every validation event.
                while (r.Read()) { }
            }
            catch (Exception e)
            {
                bValid = false;
                errors.Add(e.Message);
            }
            finally
            {
                if (r != null)
                    r.Close();
            }
            return (bValid);
        }

        /// <summary>
        /// Called once for each schema problem. Reading goes on after it, so one file can add
        /// several messages.
        /// </summary>
        private void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            bValid = false;
            errors.Add(args.Message);
        }

    }
}
