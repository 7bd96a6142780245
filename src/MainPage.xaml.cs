using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace OOB
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Loads MainPage.xaml, whose LayoutRoot grid holds the Contacts control.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
