using System.Windows;
using System.Windows.Controls;

namespace MyPaletteWebcast
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        public UserControl1()
        {
            // Loads the XAML; button1 stays null until this runs.
            InitializeComponent();
        }
    }
}
