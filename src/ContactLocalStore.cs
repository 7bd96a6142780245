/*
 * Keeps contacts as one XML file in the application's isolated storage and returns results through
 * callbacks that are invoked before the methods return. LoadContacts turns every contact element
 * into a Contact. It falls back to two built-in sample contacts in design mode or on an isolated
 * storage error. SaveContacts rewrites the whole file from the given array. Filename selects the
 * file, so two instances can keep separate files, and SaveContactState decides whether each
 * contact's state attribute is written.
 */
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Net.NetworkInformation;

namespace OOB
{
    public class ContactLocalStore : IContactStore
    {
        public string Filename { get; set; }
        public bool SaveContactState { get; set; }

        public ContactLocalStore()
        {
            Filename = "Contacts.xml";
        }

        /// <summary>
        /// Builds a new array of two Saved sample contacts on each access; their Id stays -1
        /// because they are not read from XML.
        /// </summary>
        private Contact[] DefaultContacts {
            get
            {
                return new Contact[] {
                    new Contact()
                        {
                            Firstname           = "John",
                            Lastname            = "Doe",
                            Email               = "John@mail.example",
                            JobTitle            = "CTO",
                            Company             = "Fabrikam",
                            CurrentState        = Contact.State.Saved
                        },
                    new Contact()
                        {
                            Firstname = "Jane",
                            Lastname = "Doe",
                            Email = "Jane@mail.example",
                            JobTitle = "CEO",
                            Company = "Fabrikam",
                            CurrentState = Contact.State.Saved
                        }
                    };
            }
        }

        /// <summary>
        /// Any exception from the delete is ignored, for example one for a file that does not
        /// exist.
        /// </summary>
        public void Reset()
        {
            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                fs.DeleteFile(Filename);
            }
            catch(Exception) { }
        }

        public void LoadContacts(Action<Contact[]> dataCallback)
        {

            // In design mode create some dummy contacts
            if (Application.Current.GetType() == typeof(Application))
            {
                if (dataCallback != null) dataCallback(DefaultContacts);
                return;
            }

            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(Filename,FileMode.Open,fs))
                {
                    StreamReader reader     = new StreamReader(stream);
                    XElement doc            = XElement.Parse(reader.ReadToEnd());
                    // Descendants matches contact elements at any depth below the root, in
                    // document order, and each one goes through the Contact(XElement) constructor.
                    List<Contact> contacts  = (from contact in doc.Descendants("contact")
                                               select new Contact(contact)).ToList();
                    if (dataCallback != null) dataCallback(contacts.ToArray());
                }
            }
            catch (IsolatedStorageException)
            {
                // Only IsolatedStorageException falls back to the samples; other exceptions, such
                // as a parse error from a malformed file in XElement.Parse, reach the caller.
                if (dataCallback != null) dataCallback(DefaultContacts);
            }
        }

        public void SaveContacts(Contact[] contacts, Action<bool> resultCallback)
        {
            // The whole XML tree is built before the old file is deleted, so an exception from
            // ToXml leaves the previous file in place.
            XElement root = new XElement("contacts");
            for(int i = 0; i < contacts.Length; i++)
            { 
                root.Add(contacts[i].ToXml(SaveContactState));
            }

            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();

            try
            {
                fs.DeleteFile(Filename);
            }
            catch (IsolatedStorageException) { }

            // An empty array still produces a file with an empty contacts root.
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(Filename, FileMode.Create, fs))
            {
                StreamWriter writer = new StreamWriter(stream);
                writer.Write(root.ToString());
                writer.Flush();
            }

            if (resultCallback != null)
                resultCallback(true);
        }
    }
}
