/*
 * Event data carrying one ContactList.State value, fixed when the args are constructed.
 */
using System;

namespace OOB
{
    public class ContactListStateEventArgs : EventArgs
    {
        public ContactList.State CurrentState { get; private set; }
        public ContactListStateEventArgs(ContactList.State state)
        {
            this.CurrentState = state;
        }
    }
}
