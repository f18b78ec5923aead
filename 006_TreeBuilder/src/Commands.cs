/*
 * Declares the window's routed UI commands as shared static instances, each with display text, a
 * name and MainWindow as owner type, so bindings and menus refer to the same objects.
 */
using System.Windows.Input;

namespace TreeBuilder
{
    public static class Commands
    {
        /// <summary>
        /// The first argument is the user-visible text and the second is the command's name.
        /// </summary>
        public static readonly RoutedUICommand Select = new RoutedUICommand("Select tree element", "Select", typeof(MainWindow));
        public static readonly RoutedUICommand Exit = new RoutedUICommand("Exit program", "Exit", typeof(MainWindow));
        public static readonly RoutedUICommand Options = new RoutedUICommand("Open options window", "Options", typeof(MainWindow));
        public static readonly RoutedUICommand About = new RoutedUICommand("Open about window", "About", typeof(MainWindow));
        public static readonly RoutedUICommand SaveAll = new RoutedUICommand("Save all open documents", "SaveAll", typeof(MainWindow));
        public static readonly RoutedUICommand SaveAsImage = new RoutedUICommand("Save the tree as an image", "SaveAsImage", typeof(MainWindow));
    }
}
