using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Drarenor.Controls
{
    /// <summary>
    /// The container that a help page wraps its content in.
    /// </summary>
    public class HelpMasterPage : ContentControl
    {
        /// <summary>
        /// Shows the given help page in the frame that holds this one.
        /// </summary>
        public void Navigate(Uri uri)
        {
            NavigationService.GetNavigationService(this).Navigate(uri);
        }
    }
}
