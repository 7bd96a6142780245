/*
 * Templated control that lists contacts, edits one at a time in a ContactForm, and saves them
 * through a ContactList backed by two ContactLocalStore files. OnApplyTemplate looks up template
 * parts by name and treats each as optional, wiring handlers only for parts that exist. Selecting
 * a list item edits a copy: Save writes the copy back, marks a Saved original Dirty and then syncs
 * or saves locally, while Cancel drops the copy. Online mode is a user toggle that network loss
 * forces off, and while it is on, saves and network changes trigger SaveGlobally.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;

namespace OOB
{
    [TemplatePart(Name = ContactListBoxName, Type = typeof(ListBox))]
    [TemplatePart(Name = NewButtonName, Type = typeof(Button))]
    [TemplatePart(Name = CancelButtonName, Type = typeof(Button))]
    [TemplatePart(Name = ToggleOnlineButtonName, Type = typeof(Button))]
    [TemplatePart(Name = SynchButtonName, Type = typeof(Button))]
    [TemplatePart(Name = ResetButtonName, Type = typeof(Button))]
    [TemplatePart(Name = SaveButtonName, Type = typeof(Button))]
    [TemplateVisualState(GroupName = ContactViewStateGroup, Name = ContactEditorState)]
    [TemplatePart(Name = ContactFormName, Type = typeof(ContactForm))]
    [TemplateVisualState(GroupName = ContactViewStateGroup, Name = ContactsListState)]
    [TemplatePart(Name = DesktopShortcutButtonName, Type = typeof(Button))]
    [TemplateVisualState(GroupName = ApplicationModeStateGroup, Name = OfflineState)]
    [TemplateVisualState(GroupName = ApplicationModeStateGroup, Name = OnlineState)]
    [TemplateVisualState(GroupName = ConnectionStateGroup, Name = ConnectionAvailableState)]
    [TemplateVisualState(GroupName = ConnectionStateGroup, Name = ConnectionNotAvailableState)]
    public class Contacts : Control
    {
        #region statics

        // Defines the Visual State Groups used in this control.
        public const string ContactViewStateGroup           = "ContactView";
        public const string ContactsListState               = "ContactsList";
        public const string ContactEditorState              = "ContactEditor";
        public const string ApplicationModeStateGroup       = "ApplicationMode";
        public const string OfflineState                    = "Offline";
        public const string OnlineState                     = "Online";
        public const string ConnectionStateGroup            = "InternetConnectionStatus";
        public const string ConnectionAvailableState        = "Available";
        public const string ConnectionNotAvailableState     = "NotAvailable";

        // Defines the possible Part names inside the Template.
        // So only items that really exist within the Template are accessed.
        public const string DesktopShortcutButtonName       = "DesktopShortcutButton";
        public const string SaveButtonName                  = "SaveButton";
        public const string CancelButtonName                = "CancelButton";
        public const string ContactFormName                 = "EditorForm";
        public const string ContactListBoxName              = "ContactListBox";
        public const string NewButtonName                   = "NewButton";
        public const string ToggleOnlineButtonName          = "ToggleOnlineButton";
        public const string SynchButtonName                 = "SynchButton";
        public const string ResetButtonName                 = "ResetButton";

        public const string StateContactList                = "ContactListView";
        public const string StateContactForm                = "ContactFormView";
        public const string StateConnected                  = "Connected";
        public const string StateDisconnected               = "Disconnected";
        public const string StateOnline                     = "Online";
        public const string StateOffline                    = "Offline";

        #endregion

        ContactForm m_ContactEditor;
        ContactList m_ContactList;
        ListBox     m_ContactListBox;
        Button      m_NewButton;
        Button      m_SynchButton;
        Button      m_ResetButton;
        Button      m_ToggleOnlineButton;
        Button      m_SaveButton;
        Button      m_CancelButton;
        Button      m_DesktopShortcutButton;

        /// <summary>
        /// User-chosen online mode: it starts false, only the toggle button turns it on, and
        /// UpdateNetworkState clears it whenever no network is available.
        /// </summary>
        bool        m_IsOnline;

        
        public Contacts()
        {
            this.DefaultStyleKey = typeof(Contacts);
            // The first store keeps contact state in Contacts.xml. The second writes
            // ServerContacts.xml without state, so contacts read back from that file come in as
            // Saved, because FromXml uses Saved when the state is missing.
            m_ContactList = new ContactList(
                new ContactLocalStore()
                {
                    Filename = "Contacts.xml",
                    SaveContactState = true
                },
                new ContactLocalStore()
                {
                    Filename = "ServerContacts.xml",
                    SaveContactState = false
                }
                );
            m_ContactList.LocalContactsLoaded += new EventHandler(OnLocalContactsLoaded);
            m_ContactList.LoadLocal();

            m_IsOnline = false;
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);
        }

        /// <summary>
        /// With a network, this only enables the toggle and, if online mode is on, runs a global
        /// save; the Online or Offline visual state and the Synch button stay as they are. Without
        /// a network, it moves to NotAvailable and Offline, disables both buttons and clears online
        /// mode, so the user must toggle it on again once the network returns.
        /// </summary>
        private void UpdateNetworkState(bool useTransitions)
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                VisualStateManager.GoToState(this, ConnectionAvailableState, useTransitions);

                if (m_ToggleOnlineButton != null)
                {
                    m_ToggleOnlineButton.IsEnabled = true;
                }
                if (m_IsOnline)
                {
                    m_ContactList.SaveGlobally();
                }
            }
            else
            {
                VisualStateManager.GoToState(this, ConnectionNotAvailableState, useTransitions);
                VisualStateManager.GoToState(this, OfflineState, useTransitions);

                if (m_ToggleOnlineButton != null)
                {
                    m_ToggleOnlineButton.IsEnabled = false;
                }
                if (m_SynchButton != null)
                {
                    m_SynchButton.IsEnabled = false;
                }
                m_IsOnline = false;
            }

        }
        void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            UpdateNetworkState(true);
        }

        void OnLocalContactsLoaded(object sender, EventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            // Each part is fetched with as, so a part that is missing or of another type comes
            // back null and its wiring is skipped.
            m_DesktopShortcutButton = GetTemplateChild(DesktopShortcutButtonName) as Button;
            if(m_DesktopShortcutButton != null)
            {
                m_DesktopShortcutButton.Click += new RoutedEventHandler(m_DesktopShortcutButton_Click);
            }

            m_SynchButton = GetTemplateChild(SynchButtonName) as Button;
            if (m_SynchButton != null)
            { 
                m_SynchButton.Click += new RoutedEventHandler(m_SynchButton_Click);
            }

            m_ToggleOnlineButton = GetTemplateChild(ToggleOnlineButtonName) as Button;
            if (m_ToggleOnlineButton != null)
            {
                m_ToggleOnlineButton.Click += new RoutedEventHandler(m_ToggleOnlineButton_Click);
            }

            m_NewButton = GetTemplateChild(NewButtonName) as Button;
            if(m_NewButton != null)
            {
                m_NewButton.Click += new RoutedEventHandler(m_NewButton_Click);
            }

            m_ContactListBox = GetTemplateChild(ContactListBoxName) as ListBox;
            if(m_ContactListBox != null)
            {
                // The ListBox shows the ContactList itself, so its items are the original Contact
                // objects; this is why the selection handler copies a contact before editing it.
                m_ContactListBox.ItemsSource = m_ContactList;

                m_ContactListBox.SelectionChanged += new SelectionChangedEventHandler(m_ContactListBox_SelectionChanged);
            }
            m_ContactEditor = GetTemplateChild(ContactFormName) as ContactForm;

            m_CancelButton = GetTemplateChild(CancelButtonName) as Button;
            if (m_CancelButton != null) m_CancelButton.Click += new RoutedEventHandler(m_CancelButton_Click);

            m_SaveButton = GetTemplateChild(SaveButtonName) as Button;
            if (m_SaveButton != null) m_SaveButton.Click += new RoutedEventHandler(m_SaveButton_Click);
            
            base.OnApplyTemplate();

            m_ResetButton = GetTemplateChild(ResetButtonName) as Button;
            if (m_ResetButton != null)
            {
                m_ResetButton.Click += new RoutedEventHandler(m_ResetButton_Click);
            }

            // Runs after the parts are wired so UpdateNetworkState can enable or disable the
            // buttons it finds. The Synch button is then set from m_IsOnline, which
            // UpdateNetworkState may just have cleared.
            VisualStateManager.GoToState(this, ContactsListState, false);
            UpdateNetworkState(false);
            if (m_SynchButton != null)
            {
                m_SynchButton.IsEnabled = m_IsOnline;    
            }

        }
        void m_ResetButton_Click(object sender, RoutedEventArgs e)
        {
            m_ContactList.Reset();
        }

        void m_ToggleOnlineButton_Click(object sender, RoutedEventArgs e)
        {
            // The assignment flips online mode and the if tests the new value: switching from off
            // to on enters Online, and switching from on to off enters Offline. No network check
            // happens here, which is why UpdateNetworkState disables this button while no network
            // is available.
            if (m_IsOnline = !m_IsOnline)
            {
                VisualStateManager.GoToState(this, OnlineState, true);
            }
            else
            {
                VisualStateManager.GoToState(this, OfflineState, true);
            }

            if (m_SynchButton != null)
            {
                m_SynchButton.IsEnabled = m_IsOnline;
            }
        }

        bool TryAutoSynch()
        {
            // A global save needs the toggle button present and enabled, which UpdateNetworkState
            // allows only while a network is available, and online mode on. The return value tells
            // the caller whether to fall back to a local save.
            if (m_ToggleOnlineButton != null && m_ToggleOnlineButton.IsEnabled && m_IsOnline)
            {
                m_ContactList.SaveGlobally();
                return true;
            }
            return false;
        }

        void m_DesktopShortcutButton_Click(object sender, RoutedEventArgs e)
        {
            // Do nothing if instance is already running out of browser
            try
            {
                if (!Application.Current.IsRunningOutOfBrowser)
                {
                    // Install requests out-of-browser installation; any exception from it is
                    // swallowed, so a failed request has no visible effect.
                    Application.Current.Install();
                }
            }
            catch (Exception) { }
        }

        void m_CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection discards the edited copy and raises SelectionChanged again,
            // which that handler ignores for -1; it also lets the same item be picked again later.
            m_ContactListBox.SelectedIndex = -1;
            VisualStateManager.GoToState(this, ContactsListState, true);
        }

        void m_SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // A new contact is the editor's own object and goes into the list directly, while an
            // edit is a copy that is written back into the selected original.
            if(m_ContactEditor.IsCreatingContact)
            {
                m_ContactList.Add(m_ContactEditor.ContactData);
            }
            else
            {
                // SelectedItem is still the original list entry here, because the selection is
                // cleared only afterwards.
                Contact editedContact = m_ContactListBox.SelectedItem as Contact;
                if(!editedContact.IsEqual(m_ContactEditor.ContactData))
                { 
                    m_ContactEditor.ContactData.CopyTo(editedContact);
                    // Only Saved becomes Dirty; a New contact stays New and a Dirty one stays
                    // Dirty.
                    if(editedContact.CurrentState == Contact.State.Saved)
                    {
                        editedContact.CurrentState = Contact.State.Dirty;
                    }
                }
                m_ContactListBox.SelectedIndex = -1;
            }

            // Both paths persist to the local store.
            // A sync, when online mode allows one, saves locally first and stands in for it.
            if (!TryAutoSynch())
            {
                m_ContactList.SaveLocally();
            }
            VisualStateManager.GoToState(this, ContactsListState, true);
        }

        void m_SynchButton_Click(object sender, RoutedEventArgs e)
        {
            m_ContactList.SaveGlobally();
        }

        void m_NewButton_Click(object sender, RoutedEventArgs e)
        {
            // A fresh contact has Id -1 and state New, and it joins the list only when Save adds
            // it, so Cancel simply drops it.
            Contact contact = new Contact();
            this.DataContext = contact;
            m_ContactEditor.EditContact(contact, true);
            VisualStateManager.GoToState(this, ContactEditorState, true);
        }

        void m_ContactListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex becomes -1 when Save or Cancel clears it, and that change is ignored
            // so the editor does not reopen.
            if (m_ContactListBox.SelectedIndex != -1)
            {
                if (m_ContactEditor != null)
                {
                    // The editor gets a copy, so the listed contact stays unchanged until Save
                    // copies the edits back; the copy keeps Id -1 and state New because CopyTo
                    // copies neither.
                    Contact copyContact = new Contact();
                    (m_ContactListBox.SelectedItem as Contact).CopyTo(copyContact);
                    this.DataContext = copyContact;
                    m_ContactEditor.EditContact(copyContact, false);
                }
                VisualStateManager.GoToState(this, ContactEditorState, true);
            }
        }
    }
}
