/*
 * Asynchronous contact store: loads hand an array to the callback, saves report success as a bool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace OOB
{
    public interface IContactStore
    {
        void LoadContacts(Action<Contact[]> dataCallback);
        void SaveContacts(Contact[] contacts, Action<bool> resultCallback);
        void Reset();
    }
}
