/*
 * Holds one contact record as change-notifying properties, so bound views update when a field
 * changes, and converts it to and from a flat XML element with one attribute per field. Each
 * setter stores a value only when it differs from the current one and then raises PropertyChanged
 * through NotifyPropertyChanged; the three phone setters also announce the computed PhoneNumber.
 * FromXml reads the id and state straight into fields and the other attributes through the
 * setters, so loading notifies listeners too. CopyTo and IsEqual cover the same nine editable
 * fields and leave Id and CurrentState alone, so an edited copy can be compared with its source
 * and written back to it.
 */
using System.ComponentModel;
using System.Xml.Linq;

namespace OOB
{
    public class Contact : INotifyPropertyChanged
    {
        /// <summary>
        /// ToXml writes the state as its integer value, so New is 0, Saved is 1 and Dirty is 2;
        /// reordering the members changes what stored files mean.
        /// </summary>
        public enum State
        {
            New,
            Saved,
            Dirty
        }
        /// <summary>
        /// Stays -1 until FromXml reads an id attribute; there is no setter, so contacts built in
        /// code keep -1.
        /// </summary>
        long    m_Id = -1;
        /// <summary>
        /// String fields start empty rather than null, so PhoneNumber and ToXml see empty text for
        /// fields that were never set.
        /// </summary>
        string  m_Firstname = "";
        string  m_Lastname = "";
        string  m_Company = "";
        string  m_JobTitle = "";
        string  m_Email = "";
        string  m_PhoneNumberAreaCode = "";
        string  m_PhoneNumberPart1 = "";
        string  m_PhoneNumberPart2 = "";
        string  m_Notes = "";
        /// <summary>
        /// A contact built in code starts as New; FromXml overwrites this and uses Saved when the
        /// element has no state attribute.
        /// </summary>
        State   m_CurrentState = State.New;

        public long Id
        {
            get
            {
                return m_Id;
            }
        }

        public string Firstname
        {
            get
            {
                return m_Firstname;
            }
            set
            {
                // When the stored value is null the comparison is skipped, so the value is always
                // assigned and announced; assigning null over a non-null string also stores and
                // announces it, because Equals(null) is false. The other string setters follow the
                // same pattern.
                if (m_Firstname != null && m_Firstname.Equals(value))
                {
                    return;
                }
                m_Firstname = value;
                NotifyPropertyChanged("Firstname");
            }
        }

        public string Lastname
        {
            get
            {
                return m_Lastname;
            }
            set
            {
                if (m_Lastname != null && m_Lastname.Equals(value))
                {
                    return;
                }
                m_Lastname = value;
                NotifyPropertyChanged("Lastname");
            }
        }

        public string Company
        {
            get
            {
                return m_Company;
            }
            set
            {
                if (m_Company != null && m_Company.Equals(value))
                {
                    return;
                }
                m_Company = value;
                NotifyPropertyChanged("Company");
            }
        }

        public string JobTitle
        {
            get
            {
                return m_JobTitle;
            }
            set
            {
                if (m_JobTitle != null && m_JobTitle.Equals(value))
                {
                    return;
                }
                m_JobTitle = value;
                NotifyPropertyChanged("JobTitle");
            }
        }

        public string Email
        {
            get
            {
                return m_Email;
            }
            set
            {
                if (m_Email != null && m_Email.Equals(value))
                {
                    return;
                }
                m_Email = value;
                NotifyPropertyChanged("Email");
            }
        }

        public string PhoneNumberAreaCode
        {
            get
            {
                return m_PhoneNumberAreaCode;
            }
            set
            {
                if (m_PhoneNumberAreaCode != null && m_PhoneNumberAreaCode.Equals(value))
                {
                    return;
                }
                m_PhoneNumberAreaCode = value;
                NotifyPropertyChanged("PhoneNumberAreaCode");
                // PhoneNumber is computed from the three parts, so each part setter also announces
                // it to keep bindings on the formatted number current.
                NotifyPropertyChanged("PhoneNumber");
            }
        }

        public string PhoneNumber
        {
            get
            {
                // Returns empty text only when all three parts are null or empty; otherwise it
                // formats with gaps. For example, area code 12, part1 345 and part2 6789 give (12)
                // 345-6789, while only part2 set to 6789 gives () -6789.
                if ((m_PhoneNumberAreaCode == null || m_PhoneNumberAreaCode == "") &&
                    (m_PhoneNumberPart1 == null || m_PhoneNumberPart1 == "") &&
                    (m_PhoneNumberPart2 == null || m_PhoneNumberPart2 == ""))
                    return "";

                return "(" + m_PhoneNumberAreaCode + ") " + m_PhoneNumberPart1 + "-" + m_PhoneNumberPart2;
            }
        }

        public string PhoneNumberPart1
        {
            get
            {
                return m_PhoneNumberPart1;
            }
            set
            {
                if (m_PhoneNumberPart1 != null && m_PhoneNumberPart1.Equals(value))
                {
                    return;
                }
                m_PhoneNumberPart1 = value;
                NotifyPropertyChanged("PhoneNumberPart1");
                NotifyPropertyChanged("PhoneNumber");
            }
        }

        public string PhoneNumberPart2
        {
            get
            {
                return m_PhoneNumberPart2;
            }
            set
            {
                if (m_PhoneNumberPart2 != null && m_PhoneNumberPart2.Equals(value))
                {
                    return;
                }
                m_PhoneNumberPart2 = value;
                NotifyPropertyChanged("PhoneNumberPart2");
                NotifyPropertyChanged("PhoneNumber");
            }
        }

        public string Notes
        {
            get
            {
                return m_Notes;
            }
            set
            {
                if (m_Notes != null && m_Notes.Equals(value))
                {
                    return;
                }
                m_Notes = value;
                NotifyPropertyChanged("Notes");
            }
        }

        public State CurrentState
        {
            get
            {
                return m_CurrentState;
            }
            set
            {
                // Enum values compare by value, so assigning the current state raises no
                // notification.
                if (m_CurrentState.Equals(value))
                {
                    return;
                }
                m_CurrentState = value;
                NotifyPropertyChanged("CurrentState");
            }
        }

        /// <summary>
        /// Backing delegate for the custom PropertyChanged accessors; add and remove combine into
        /// this field, and NotifyPropertyChanged invokes it.
        /// </summary>
        private PropertyChangedEventHandler PropertyChange;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChange += value;
            }
            remove
            {
                PropertyChange -= value;
            }
        }

        void NotifyPropertyChanged(string propertyName)
        {
            // The delegate is null while no handler is attached.
            if (PropertyChange != null)
            {
                PropertyChange(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Includes the state attribute by default; ContactLocalStore calls the overload directly
        /// with its SaveContactState flag.
        /// </summary>
        public XElement ToXml()
        {
            return this.ToXml(true);
        }
        public XElement ToXml(bool includeState)
        { 
            // These attribute names must match the ones FromXml looks up; the area code is stored
            // under phoneExt. A contact never loaded from XML writes id -1.
            XElement contact = 
                new XElement(
                    "contact",
                    new XAttribute("id", Id),
                    new XAttribute("firstname", Firstname),
                    new XAttribute("lastname", Lastname),
                    new XAttribute("company", Company),
                    new XAttribute("jobTitle", JobTitle),
                    new XAttribute("email", Email),
                    new XAttribute("phoneExt", PhoneNumberAreaCode),
                    new XAttribute("phonePart1", PhoneNumberPart1),
                    new XAttribute("phonePart2", PhoneNumberPart2),
                    new XAttribute("notes", Notes));

            // Without this attribute, FromXml treats the contact as Saved when it is read back.
            if(includeState)
                contact.Add( new XAttribute("state", (int)CurrentState) );

            return contact;
        }

        public bool FromXml(XElement element)
        {
            XAttribute xml = null;

            // Returns false at the first missing required attribute, and everything read before
            // it, including id and state, keeps its new value. A missing id returns before
            // anything changes, and a non-numeric id makes long.Parse throw.
            if ((xml = element.Attribute("id")) != null)
            {
                m_Id = long.Parse(xml.Value);
            }
            else
            {
                return false;
            }

            // State is the only optional attribute: when it is absent the contact counts as Saved,
            // and when it is present its integer is cast to State.
            if ((xml = element.Attribute("state")) != null)
            {
                m_CurrentState = (State)int.Parse(xml.Value);
            }else
            {
                m_CurrentState = State.Saved;
            }

            // From here on, values go through the setters, so each changed field raises
            // PropertyChanged while loading.
            if ((xml = element.Attribute("firstname")) != null)
            {
                Firstname = xml.Value;
            }
            else
            {
                return false;
            }

            if ((xml = element.Attribute("lastname")) != null)
            {
                Lastname = xml.Value;
            }
            else
            {
                return false;
            }

            if ((xml = element.Attribute("company")) != null)
            {
                Company = xml.Value;
            }
            else
            {
                return false;
            }

            if ((xml = element.Attribute("jobTitle")) != null)
            {
                JobTitle = xml.Value;
            }
            else
            {
                return false;
            }

            if ((xml = element.Attribute("email")) != null)
            {
                Email = xml.Value;
            }
            else
            {
                return false;
            }

            if ((xml = element.Attribute("phoneExt")) != null)
            {
                PhoneNumberAreaCode = xml.Value;
            }
            else
            {
                return false;
            }

            if ((xml = element.Attribute("phonePart1")) != null)
            {
                PhoneNumberPart1 = xml.Value;
            }
            else
            {
                return false;
            }

            if ((xml = element.Attribute("phonePart2")) != null)
            {
                PhoneNumberPart2 = xml.Value;
            }
            else
            {
                return false;
            }

            if ((xml = element.Attribute("notes")) != null)
            {
                Notes = xml.Value;
            }
            else
            {
                return false;
            }

            return true;
               
        }
        /// <summary>
        /// The result of FromXml is discarded, so an element that lacks an attribute still yields a
        /// contact holding whatever was read before that point; ContactLocalStore builds its list
        /// through this constructor.
        /// </summary>
        public Contact(XElement xml)
        {
            this.FromXml(xml);
        }

        public Contact() { }

        /// <summary>
        /// Copies the nine editable fields through the target's setters, so the target raises
        /// PropertyChanged only for fields that actually change. The target's Id and CurrentState
        /// are left as they are, and the Contacts save handler adjusts the state afterwards.
        /// </summary>
        public void CopyTo(Contact contact)
        {
            contact.Firstname = this.m_Firstname;
            contact.Lastname = m_Lastname;
            contact.Company = m_Company;
            contact.JobTitle = m_JobTitle;
            contact.Email = m_Email;
            contact.PhoneNumberAreaCode = m_PhoneNumberAreaCode;
            contact.PhoneNumberPart1 = m_PhoneNumberPart1;
            contact.PhoneNumberPart2 = m_PhoneNumberPart2;
            contact.Notes = m_Notes;
        }

        /// <summary>
        /// Compares the same nine fields as CopyTo using string ==, which is ordinal and
        /// case-sensitive, and returns false at the first difference. Id and CurrentState are
        /// ignored, so a contact and a fresh CopyTo copy of it compare equal until a field is
        /// edited.
        /// </summary>
        public bool IsEqual(Contact contact)
        {
            if (contact.Firstname != m_Firstname) return false;
            if (contact.Lastname != m_Lastname) return false;
            if (contact.Company != m_Company) return false;
            if (contact.JobTitle != m_JobTitle) return false;
            if (contact.Email != m_Email) return false;
            if (contact.PhoneNumberAreaCode != m_PhoneNumberAreaCode) return false;
            if (contact.PhoneNumberPart1 != m_PhoneNumberPart1) return false;
            if (contact.PhoneNumberPart2 != m_PhoneNumberPart2) return false;
            if (contact.Notes != m_Notes) return false;
            return true;
        }
    }
}
