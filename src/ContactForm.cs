/*
 * Editor control that holds the contact being edited and a flag for whether it is new; EditContact
 * also makes that contact the DataContext, so the template's bindings read and write it.
 */
using System.Windows;
using System.Windows.Controls;

namespace OOB
{
    public class ContactForm : Control
    {
        bool    m_IsCreatingContact;
        Contact m_ContactData;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public void EditContact(Contact contact, bool isNew)
        {
            DataContext         = m_ContactData = contact;
            m_IsCreatingContact = isNew;
        }

        public Contact ContactData
        {
            get {
                return m_ContactData;
            }
        }
        public bool IsCreatingContact
        {
            get {
                return m_IsCreatingContact;
            }
        }
    }
}
