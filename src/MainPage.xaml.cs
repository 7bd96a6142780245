using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace OOB
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Loads MainPage.xaml, which holds only an empty LayoutRoot grid.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
