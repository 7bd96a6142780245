/*
 * Drives a ContactList built over two ContactLocalStore files: a local one that keeps each
 * contact's state and a server one that does not. Each test resets the list, adds or edits
 * contacts, and saves locally or globally. It then checks the list, a fresh list loaded from the
 * local file, or a fresh server store. That way results must hold on disk, not only in memory. All
 * tests share the same isolated storage files, so they run one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

// Isolated storage is the user's real store, shared by every test that touches it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OOB.Tests
{
    /// <summary>
    /// Runs the program's jobs through a ContactList joined to its two stores as the Contacts
    /// control joins them. Each test starts from Reset.
    /// </summary>
    public class ContactListTests
    {
        /// <summary>
        /// Its file holds no contact states. Tests open a new one to read what SaveGlobally wrote,
        /// apart from the list's own copy.
        /// </summary>
        static ContactLocalStore ServerStore()
        {
            return new ContactLocalStore() { Filename = "ServerContacts.xml", SaveContactState = false };
        }

        /// <summary>
        /// The local store keeps each contact's state, so a list reloaded from it can tell New and
        /// Dirty contacts from Saved ones.
        /// </summary>
        static ContactList JoinedList()
        {
            return new ContactList(
                new ContactLocalStore() { Filename = "Contacts.xml", SaveContactState = true },
                ServerStore());
        }

        static ContactList ResetList()
        {
            ContactList list = JoinedList();
            list.Reset();
            return list;
        }

        static Contact NewContact()
        {
            return new Contact() { Firstname = "Max", Lastname = "Muster", Email = "max@mail.example" };
        }

        /// <summary>
        /// Writes an edited copy back the way the Save button does.
        /// </summary>
        static void SaveEdit(Contact listed, string email)
        {
            // The edited copy is written back only if IsEqual finds a difference, so an unchanged
            // contact keeps its state, and a New contact stays New.
            Contact copy = new Contact();
            listed.CopyTo(copy);
            copy.Email = email;
            if (!listed.IsEqual(copy))
            {
                copy.CopyTo(listed);
                if (listed.CurrentState == Contact.State.Saved)
                {
                    listed.CurrentState = Contact.State.Dirty;
                }
            }
        }

        [Fact]
        public void FirstRunLoadsTheDefaultContactsSynchronized()
        {
            ContactList list = ResetList();

            Assert.Equal(new[] { "John", "Jane" }, list.Select(c => c.Firstname));
            Assert.All(list, c => Assert.Equal(Contact.State.Saved, c.CurrentState));
            Assert.Equal(ContactList.State.Synchronized, list.CurrentState);
        }

        [Fact]
        public void SaveLocallyKeepsNewAndEditedContactsWithTheirStates()
        {
            ContactList list = ResetList();
            list.Add(NewContact());
            list.SaveLocally();
            Assert.Equal(ContactList.State.SynchronizedLocal, list.CurrentState);
            SaveEdit(list[0], "john@other.example");
            list.SaveLocally();

            // This list shares the same files and loads only the local store, so it shows what
            // SaveLocally actually persisted.
            ContactList reloaded = JoinedList();
            reloaded.LoadLocal();

            // John was Saved and then edited, so he is Dirty. Jane was untouched, so she is Saved.
            // The added contact was never saved globally, so it is New.
            Assert.Equal(new[] { Contact.State.Dirty, Contact.State.Saved, Contact.State.New }, reloaded.Select(c => c.CurrentState));
            Assert.Equal("john@other.example", reloaded[0].Email);
            Assert.True(reloaded[2].IsEqual(NewContact()));
            Assert.Equal(ContactList.State.SynchronizedLocal, reloaded.CurrentState);
        }

        [Fact]
        public void SaveGloballySyncsEveryContactToTheServerCopy()
        {
            ContactList list = ResetList();
            list.Add(NewContact());
            SaveEdit(list[1], "jane@other.example");
            list.SaveGlobally();

            Assert.All(list, c => Assert.Equal(Contact.State.Saved, c.CurrentState));
            Assert.Equal(ContactList.State.Synchronized, list.CurrentState);
            Contact[] server = null;
            // The callback sets server and the next line reads it, so the test expects
            // LoadContacts to call back before it returns.
            ServerStore().LoadContacts(contacts => server = contacts);
            Assert.Equal(list.Count, server.Length);
            // Zip pairs contacts by position, so the server copy must match the list in order as
            // well as content.
            Assert.All(server.Zip(list), pair => Assert.True(pair.First.IsEqual(pair.Second)));
        }

        [Fact]
        public void ResetAfterChangesBringsTheDefaultsBack()
        {
            ContactList list = ResetList();
            list.Add(NewContact());
            SaveEdit(list[0], "john@other.example");
            list.SaveGlobally();

            list.Reset();

            Assert.Equal(new[] { "John", "Jane" }, list.Select(c => c.Firstname));
            // The edited email is gone, and the server store below holds two contacts again
            // instead of the three saved globally.
            Assert.Equal("John@mail.example", list[0].Email);
            Contact[] server = null;
            ServerStore().LoadContacts(contacts => server = contacts);
            Assert.Equal(2, server.Length);
        }

        [Fact]
        public void AnEditMarksTheListUnsynchronizedOnlyWhenTheContactIsNotSaved()
        {
            ContactList list = ResetList();

            // Changing a field alone leaves the contact's state as it is. Only the state moving
            // off Saved makes the list Unsynchronized.
            list[0].Notes = "edited while Saved";
            Assert.Equal(ContactList.State.Synchronized, list.CurrentState);

            list[0].CurrentState = Contact.State.Dirty;
            Assert.Equal(ContactList.State.Unsynchronized, list.CurrentState);
        }

        [Fact]
        public void StateChangedFiresOncePerChange()
        {
            ContactList list = ResetList();
            List<ContactList.State> states = new List<ContactList.State>();
            list.StateChanged += (sender, e) => states.Add(e.CurrentState);

            list[0].CurrentState = Contact.State.Dirty;
            list[0].Notes = "edited again";
            list.SaveLocally();
            list.SaveGlobally();

            // Four steps give three events, because the Notes edit on an already Dirty contact
            // raises none.
            Assert.Equal(new[] { ContactList.State.Unsynchronized, ContactList.State.SynchronizedLocal, ContactList.State.Synchronized }, states);
        }
    }
}
