/*
 * Shows whether a contact is saved on the server. The CurrentState dependency property selects a
 * visual state and sets a matching tooltip on the dbCheck element.
 */
using System.Windows;
using System.Windows.Controls;

namespace OOB
{
    public partial class ContactSynchIcon : UserControl
    {
        /// <summary>
        /// Defaults to Dirty, and OnStateChanged runs whenever the value changes.
        /// </summary>
        public static readonly DependencyProperty CurrentStateProperty =
            DependencyProperty.Register("CurrentState", typeof(Contact.State), typeof(ContactSynchIcon), new PropertyMetadata(Contact.State.Dirty, OnStateChanged));

        public ContactSynchIcon()
        {
            InitializeComponent();
        }
        public Contact.State CurrentState 
        { 
            get
            { 
                return (Contact.State)this.GetValue(CurrentStateProperty);
            }
            set
            { 
                this.SetValue(CurrentStateProperty,value);
            }
        }

        protected static void OnStateChanged(System.Windows.DependencyObject obj,System.Windows.DependencyPropertyChangedEventArgs args)
        { 
            ContactSynchIcon icon = obj as ContactSynchIcon;
            if (icon != null)
            {
                // Only Saved maps to InSynch; New and Dirty both map to OutSynch, and the switch
                // has no transition animation.
                VisualStateManager.GoToState(icon, icon.CurrentState == Contact.State.Saved ? "InSynch" : "OutSynch", false);
                System.Windows.Controls.ToolTipService.SetToolTip(icon.dbCheck, (icon.CurrentState == Contact.State.Saved ? "Saved on server." : "Changes not yet saved to server."));
            }
        }
    }
}
