/*
 * Observable collection of contacts kept between a local and a global IContactStore, with a
 * three-valued sync state. Loading replaces the items from the local store, and any added or
 * edited contact that is not Saved marks the list Unsynchronized. SaveGlobally chains asynchronous
 * callbacks: local save, then global save, then a reload from the global store, then a new local
 * save and the Synchronized state.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace OOB
{
    public class ContactList : ObservableCollection<Contact>
    {
        /// <summary>
        /// Synchronized follows a global reload, SynchronizedLocal a successful local save,
        /// Unsynchronized an edit to a contact that is not Saved.
        /// </summary>
        public enum State { Synchronized, SynchronizedLocal, Unsynchronized };

        IContactStore m_LocalStore;
        IContactStore m_GlobalStore;
        public event EventHandler LocalContactsLoaded;
        public event EventHandler<ContactListStateEventArgs> StateChanged;
        PropertyChangedEventHandler m_PropertyChangedHandler;
        State m_CurrentState;

        public ContactList(IContactStore localStore, IContactStore globalStore)
        {
            m_CurrentState = State.Synchronized;
            m_LocalStore = localStore;
            m_GlobalStore = globalStore;
            m_PropertyChangedHandler = new PropertyChangedEventHandler(OnItemPropertyChanged);
        }

        public void Reset()
        {
            m_LocalStore.Reset();
            m_GlobalStore.Reset();
            LoadLocal();
        }

        public void LoadLocal()
        {
            m_LocalStore.LoadContacts(OnLoadedLocal);
        }

        void OnLoadedLocal(Contact[] contacts)
        {
            Clear();

            foreach (Contact contact in contacts)
            {
                Add(contact);
                // InsertItem has just set Unsynchronized for such a contact, so this brings the
                // list back to SynchronizedLocal, which can raise StateChanged twice.
                if (contact.CurrentState != Contact.State.Saved)
                    CurrentState = State.SynchronizedLocal;
            }

            if (LocalContactsLoaded != null)
                LocalContactsLoaded(this, null);
        }

        public State CurrentState
        {
            get { return m_CurrentState; }
            private set 
            {
                // Setting the same state again raises no StateChanged event.
                if (m_CurrentState == value)
                    return;
                
                m_CurrentState = value;

                if (StateChanged != null)
                    StateChanged(this, new ContactListStateEventArgs(m_CurrentState));
            }
        }

        protected override void InsertItem(int index, Contact item)
        {
            // Every added item is watched so that an edit moves the list to Unsynchronized;
            // RemoveItem and ClearItems detach the same handler. Adding an item is judged as an
            // edit to it, so an added contact that is not Saved marks the list too.
            item.PropertyChanged += m_PropertyChangedHandler;
            base.InsertItem(index, item);
            // The event args are null here, which works because the handler ignores them.
            OnItemPropertyChanged(item, null);
        }

        protected override void RemoveItem(int index)
        {
            // The handler is detached before the base removal, while this[index] still refers to
            // the removed contact.
            this[index].PropertyChanged -= m_PropertyChangedHandler;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Detaching every handler stops cleared contacts from changing the list state.
            foreach (Contact contact in this)
                contact.PropertyChanged -= m_PropertyChangedHandler;
            base.ClearItems();
        }

        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Contacts are attached to this handler, so the cast holds on each call.
            Contact contact = sender as Contact;
            
            if (contact.CurrentState != Contact.State.Saved)
                CurrentState = State.Unsynchronized;
        }

        /// <summary>
        /// Returns a new array holding the current items, so the stores receive a fixed list.
        /// </summary>
        public Contact[] ToArray()
        {
            Contact[] array = new Contact[Count];
            CopyTo(array, 0);
            return array;
        }

        public void SaveLocally()
        {
            m_LocalStore.SaveContacts(ToArray(), OnSavedLocally);
        }

        void OnSavedLocally(bool saved)
        {
            // A local save lowers only Unsynchronized; Synchronized is left as it is.
            if (saved && CurrentState == State.Unsynchronized)
                CurrentState = State.SynchronizedLocal;
        }

        public void SaveGlobally()
        {
            m_LocalStore.SaveContacts(ToArray(), OnSavedLocallyForGlobal);
        }

        void OnSavedLocallyForGlobal(bool saved)
        {
            if (saved)
            {
                CurrentState = State.SynchronizedLocal;
                // The global save starts only after a successful local save.
                m_GlobalStore.SaveContacts(ToArray(), OnSavedGlobally);
            }
        }

        void OnSavedGlobally(bool saved)
        {
            if (saved)
                 m_GlobalStore.LoadContacts(OnLoadedGlobal);
        }

        void OnLoadedGlobal(Contact[] contacts)
        {
            Clear();

            foreach (Contact contact in contacts)
                Add(contact);

            // The re-added contacts go back to the local store; if any set Unsynchronized, that
            // save's callback lowers the state only after Synchronized is set below.
            SaveLocally();

            CurrentState = State.Synchronized;
        }
    }
}
