/*
 * Help window that shows pages in a frame, opening the general information page on load and
 * switching pages through a command whose parameter is a Uri. After every navigation it marks as
 * active the side-panel link whose target file name matches the frame's current source.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Drarenor.Utils;
using Drarenor.Controls;
using System.IO;
using System.Windows.Navigation;

namespace TreeBuilder.Help
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();
        }

        private void HelpFrame_Navigated(object sender, NavigationEventArgs e)
        {
            RefreshLinks();
        }

        private void RefreshLinks()
        {
            foreach (HyperlinkLabel link in LinkPanel.Children.OfType<HyperlinkLabel>())
            {
                if (link.Uri != null)
                {
                    var path1 = Path.GetFileName(link.Uri.OriginalString);
                    var path2 = Path.GetFileName(HelpFrame.Source.OriginalString);

                    // Only file names are compared, so relative and absolute forms of the same
                    // page still match; links without a Uri keep their current state.
                    link.IsActive = path1 == path2;
                }
            }
        }

        private void NavigationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            HelpFrame.Navigate(new Uri("/Help/GeneralInfoPage.xaml", UriKind.Relative));
        }

        private void GoToPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var uri = (Uri)e.Parameter;
            HelpFrame.Navigate(uri); 
        }
    }
}
