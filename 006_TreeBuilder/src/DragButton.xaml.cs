using System.Windows;
using System.Windows.Controls;

namespace TreeBuilder
{
    /// <summary>
    /// Interaction logic for DragButton.xaml
    /// </summary>
    public partial class DragButton : UserControl
    {
        public DragButton()
        {
            // Loads the XAML and assigns the Rectangle field; it is null before this call.
            InitializeComponent();
        }
    }
}
