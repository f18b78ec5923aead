using System.Windows;
using System.Windows.Controls;

namespace TreeBuilder.Help
{
    /// <summary>
    /// Interaction logic for CreatingNodePage.xaml
    /// </summary>
    public partial class CreatingNodePage : Page
    {
        public CreatingNodePage()
        {
            // Loads the XAML; RichTextBox and BottomBox are null before this call.
            InitializeComponent();
        }
    }
}
