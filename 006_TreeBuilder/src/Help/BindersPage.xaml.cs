/*
 * Help page that sends each hyperlink click to MasterPage.Navigate with the clicked link's
 * NavigateUri.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TreeBuilder.Help
{
    /// <summary>
    /// Interaction logic for BindersPage.xaml
    /// </summary>
    public partial class BindersPage : Page
    {
        public BindersPage()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Attach this only to Hyperlinks; any other sender type gives null here and throws.
            MasterPage.Navigate((sender as Hyperlink).NavigateUri);
        }
    }
}
