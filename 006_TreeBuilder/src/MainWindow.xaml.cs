/*
 * Main window that keeps each open tree in its own tab and runs the Ribbon's commands against the
 * tab in front. Saving goes through Save, which falls back to SaveAs for a tree without a file,
 * and both report errors through the shared exception handler, whose Attempt returns whether the
 * action succeeded. Closing a tab or the window first asks ConfirmClose about unsaved changes;
 * closing the window also records the open file names in isolated storage and saves the settings.
 * Images and prints use one BitmapBuilder configuration.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Drarenor.Dialogs;
using Microsoft.Win32;
using TreeBuilder.Settings;

namespace TreeBuilder
{
    /// <summary>
    /// The program's window: one tab a tree, and the commands of its Ribbon.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string FileFilter = "Trees (*.tree)|*.tree";
        private const string ImageFilter = "BMP image (*.bmp)|*.bmp|JPEG image (*.jpeg)|*.jpeg|PNG image (*.png)|*.png";
        /// <summary>
        /// In the same order as ImageFilter's entries, so the dialog's one-based FilterIndex less
        /// one picks the extension: index 3 gives "png".
        /// </summary>
        private static readonly string[] ImageExtensions = { "bmp", "jpeg", "png" };

        private readonly ExceptionHandler _exceptionHandler = new ExceptionHandler();

        public MainWindow()
        {
            InitializeComponent();
        }

        private Tree CurrentTree
        {
            get { return TabControl.SelectedContent as Tree; }
        }

        private IEnumerable<Tree> Trees
        {
            get { return TabControl.Items.OfType<TabItem>().Select(x => (Tree)x.Content).ToList(); }
        }

        public void CreateNewTree()
        {
            AddTree(new Tree());
        }

        /// <summary>
        /// Errors are thrown to the caller.
        /// </summary>
        public void OpenFromFile(string filename)
        {
            var tree = new Tree();
            // Loads before the tab is added, so a file that fails to load leaves no empty tab.
            tree.Load(filename);
            AddTree(tree);
        }

        private void AddTree(Tree tree)
        {
            var tab = new TabItem { Content = tree };
            // The tab header is bound to the tree's Title, so it shows the star as soon as the
            // tree is changed.
            tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Title") { Source = tree });
            TabControl.Items.Add(tab);
            TabControl.SelectedItem = tab;
        }

        private bool Save(Tree tree)
        {
            // A tree never saved has no file name, so it goes to the Save As dialog instead.
            if (tree.FileName == null)
                return SaveAs(tree);

            return _exceptionHandler.Attempt(() => tree.Save(tree.FileName));
        }

        private bool SaveAs(Tree tree)
        {
            var dialog = new SaveFileDialog { Filter = FileFilter };
            // A cancelled dialog counts as a failed save, so a close waiting on it is cancelled
            // too.
            if (dialog.ShowDialog(this) != true)
                return false;

            return _exceptionHandler.Attempt(() => tree.Save(dialog.FileName));
        }

        /// <summary>
        /// Asks whether to save a changed tree; false when the user cancels or the save fails.
        /// </summary>
        private bool ConfirmClose(Tree tree)
        {
            // Leaving a node's text box ends its edit, which reaches the history and marks the tree.
            Keyboard.ClearFocus();
            if (!tree.IsModified)
                return true;

            // Brings the tree's tab to the front so the user sees which tree is asked about; the
            // tab is the tree's parent.
            TabControl.SelectedItem = tree.Parent;
            var answer = MsgBox.Show("Save the changes to " + tree.Title.TrimEnd('*') + "?", "The tree was changed", "TreeBuilder",
                MsgBoxButtons.YesNoCancel, MsgBoxImages.Question, this);
            if (answer == DialogResponse.None)
                return false;

            // No closes without saving; Yes closes only if the save succeeds.
            return answer == DialogResponse.No || Save(tree);
        }

        /// <summary>
        /// On exit each changed tree is offered for saving, and the open files are written to
        /// isolated storage for App to open at the next start.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Any stops at the first tree whose close is refused, so trees saved before it stay
            // saved while the window stays open.
            if (Trees.Any(x => !ConfirmClose(x)))
            {
                e.Cancel = true;
                return;
            }

            // A failure to write the list is reported, but the window still closes.
            _exceptionHandler.Attempt(() =>
            {
                using (var file = IsolatedStorageFile.GetUserStoreForAssembly())
                using (var stream = file.CreateFile("LastOpenedTrees.txt"))
                using (var writer = new StreamWriter(stream, Encoding.UTF8))
                {
                    // Only trees with a file are listed, one full path per line in UTF-8; new
                    // unsaved trees are left out.
                    foreach (var tree in Trees.Where(x => x.FileName != null))
                    {
                        writer.WriteLine(tree.FileName);
                    }
                }
            });
            ApplicationSettings.Default.Save();
        }

        #region Commands

        private void HasTree_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentTree != null;
        }

        private void New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreateNewTree();
        }

        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = FileFilter };
            if (dialog.ShowDialog(this) == true)
            {
                _exceptionHandler.Attempt(() => OpenFromFile(dialog.FileName));
            }
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Save(CurrentTree);
        }

        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveAs(CurrentTree);
        }

        private void SaveAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Ends any node text edit first so that it reaches the history and the tree counts as
            // modified before the check.
            Keyboard.ClearFocus();
            foreach (var tree in Trees.Where(x => x.IsModified))
            {
                Save(tree);
            }
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var tree = CurrentTree;
            if (ConfirmClose(tree))
            {
                // ConfirmClose may have selected the tree's tab, which is the tab that is current
                // here, so the selected tab is the one removed.
                TabControl.Items.Remove(TabControl.SelectedItem);
            }
        }

        /// <summary>
        /// Images and prints share the margins and resolution of the image options.
        /// </summary>
        private static BitmapBuilder CreateBitmapBuilder()
        {
            // Reads the image options on each call, so changes made in the options window apply to
            // the next image or print.
            return new BitmapBuilder(ImageSettings.Default.FrameThickness, ImageSettings.Default.DpiX, ImageSettings.Default.DpiY);
        }

        private void SaveAsImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = ImageFilter, FilterIndex = 3 };
            if (dialog.ShowDialog(this) != true)
                return;

            var builder = CreateBitmapBuilder();
            // The extension passed is the one of the chosen filter, whatever the typed name ends
            // with.
            _exceptionHandler.Attempt(() => builder.SaveImage(CurrentTree, dialog.FileName, ImageExtensions[dialog.FilterIndex - 1]));
        }

        /// <summary>
        /// Prints the tree's image, shrunk to fit inside the page less the printer borders.
        /// </summary>
        private void Print_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
                return;

            var builder = CreateBitmapBuilder();
            _exceptionHandler.Attempt(() =>
            {
                // Uniform with DownOnly shrinks a large tree to fit the page but never enlarges a
                // small one.
                var page = new Image
                {
                    Source = builder.BuildImage(CurrentTree),
                    Stretch = Stretch.Uniform,
                    StretchDirection = StretchDirection.DownOnly,
                    Margin = new Thickness(ApplicationSettings.Default.PrinterBorders)
                };
                var size = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
                // The image is never placed in a window, so it is measured and arranged to the
                // printable area by hand before printing; without this layout it has no size to
                // print.
                page.Measure(size);
                page.Arrange(new Rect(size));
                dialog.PrintVisual(page, CurrentTree.Title);
            });
        }

        private void Undo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentTree != null && CurrentTree.History.CanUndo;
        }

        private void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentTree.History.Undo();
            // Undo and Redo mark the tree modified even when they return it to its saved state.
            CurrentTree.SetModified(true);
        }

        private void Redo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentTree != null && CurrentTree.History.CanRedo;
        }

        private void Redo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentTree.History.Redo();
            CurrentTree.SetModified(true);
        }

        private void Options_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new OptionsWindow { Owner = this };
            if (window.ShowDialog() == true)
            {
                window.ApplySettings();
            }
        }

        private void About_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            new AboutBox(this).ShowDialog();
        }

        private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            new Help.HelpWindow { Owner = this }.Show();
        }

        private void Exit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Close raises Closing, so Exit goes through the same save prompts as the window's
            // close button.
            Close();
        }

        private void Select_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentTree.SelectAll();
        }

        #endregion
    }
}
