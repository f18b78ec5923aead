/*
 * Starts the WPF application and brings up its main window. Exceptions that reach the app domain
 * unhandled are shown in a message box. A file named as the first command-line argument is opened.
 * On the first run a new tree and a tips banner are shown, and the first-run flag is saved. On
 * later runs, files listed in a per-user isolated-storage text file are reopened, and an optional
 * background version check can show an update banner on the UI thread. Closing the main window
 * shuts the whole application down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Drarenor.Dialogs;
using Microsoft.Samples.CustomControls;
using TreeBuilder.Settings;

namespace TreeBuilder
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // The handler is registered in the constructor, before Startup runs, so it also sees
            // exceptions thrown while the window is created and files are opened, on any thread of
            // the domain.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(HandleException);
            
            //Load fonts
            FontChooser tmp = new FontChooser();
        }

        private static void HandleException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;

            MsgBox.Show(ex.ToString(), "Unhandled exception", null, MsgBoxButtons.Ok, MsgBoxImages.Stop, null);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The window must be assigned to MainWindow before anything else runs, because
            // TryOpenFile, ShowFirstTimeTips and ShowUpdateNotification all read it back from
            // this.MainWindow and cast it.
            MainWindow mainWindow = CreateMainWindow();
            this.MainWindow = mainWindow;
            
            // Only the first argument is used and any further arguments are ignored; unlike
            // restored files, this open is not wrapped in a try block, so a failure here reaches
            // the unhandled-exception handler.
            if(e.Args.Length>0)
            {
                string filename = e.Args[0];
                mainWindow.OpenFromFile(filename);
            }

            this.MainWindow.Show();

            // Show something useful for first time users
            if (ApplicationSettings.Default.FirstTime)
            {
                ShowFirstTimeTips();
                // The flag is cleared and saved only after the tips are shown, so the next launch
                // takes the else branch. A first run never restores earlier trees and never checks
                // for updates.
                ApplicationSettings.Default.FirstTime = false;
                ApplicationSettings.Default.Save();
            }
            else
            {
                OpenLastOpenedTrees();
                if (ApplicationSettings.Default.CheckUpdates)
                {
                    // The check runs on a thread-pool task so the network request does not block
                    // the window that has just been shown.
                    Task.Factory.StartNew(CheckUpdate);
                }
            }
        }

        private void OpenLastOpenedTrees()
        {
            string IsolatedStorageFilename = "LastOpenedTrees.txt";

            // The store is per user and per assembly, and a missing list file simply means nothing
            // is restored.
            using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                if (!file.FileExists(IsolatedStorageFilename))
                {
                    return;
                }

                // All lines are read, as UTF-8 with one path per line, before any file is opened,
                // so the list stream is closed before the windows start loading trees.
                List<string> filenames = new List<string>();

                using (IsolatedStorageFileStream stream = file.OpenFile(IsolatedStorageFilename, FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                    {
                        while (!reader.EndOfStream)
                        {
                            filenames.Add(reader.ReadLine());
                        }
                    }
                }

                foreach (string filename in filenames)
                {
                    TryOpenFile(filename);
                }
            }
        }

        /// <summary>
        /// Paths that no longer exist are skipped quietly, so a stale entry in the list does not
        /// stop the remaining files from opening.
        /// </summary>
        private void TryOpenFile(string filename)
        {
            MainWindow mainWindow = (MainWindow)this.MainWindow;

            try
            {

                if (!System.IO.File.Exists(filename))
                {
                    return;
                }

                mainWindow.OpenFromFile(filename);
            }
            catch (Exception)
            {
                // Workaround: it is not easy to detect file I/O problems as they may be caused by UAC, antivirus or whatever. Just silently ignore them (instead of showing similar error messages again and again on each startup)
            }
        }

        /// <summary>
        /// Tips only appear alongside a fresh tree, since CreateNewTree runs first and the banner
        /// is shown over the window that tree was created in.
        /// </summary>
        private void ShowFirstTimeTips()
        {
            MainWindow mainWindow = (MainWindow)this.MainWindow;

            // Create new tree
            mainWindow.CreateNewTree();

            // Show first time tips
            Border firstTimeTipsBorder = mainWindow.FirstTimeTipsBorder;

            firstTimeTipsBorder.Visibility = Visibility.Visible;

            // Align TabControl to free space
            Grid.SetRowSpan(mainWindow.TabControl, 1);

            // Fade animation
            DoubleAnimation opacityAnimation = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromSeconds(1)));
            firstTimeTipsBorder.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);
        }

        private void CheckUpdate()
        {
            WebClient client = new WebClient();
            Version newVersion;

            try
            {
                newVersion = Version.Parse(client.DownloadString(@"http://updates.example/Home/Version"));

                Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

                if (currentVersion >= newVersion)
                {
                    return;
                }
            }
	        catch (Exception)
	        {
                // For any network error just silently return
                return;
            }

            // Invoke blocks until the banner is shown on the dispatcher thread, since the task
            // thread cannot touch WPF elements directly.
            Dispatcher.Invoke(new Action(ShowUpdateNotification));
        }

        /// <summary>
        /// The layout and fade steps are the same as for the first-time tips, with the other banner
        /// border.
        /// </summary>
        private void ShowUpdateNotification()
        {
            MainWindow mainWindow = (MainWindow)this.MainWindow;

            Border updateNotificationBorder = mainWindow.UpdateNotificationBorder;

            updateNotificationBorder.Visibility = Visibility.Visible;

            // Align TabControl to free space
            Grid.SetRowSpan(mainWindow.TabControl, 1);

            // Fade animation
            DoubleAnimation opacityAnimation = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromSeconds(1)));
            updateNotificationBorder.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);
        }

        private MainWindow CreateMainWindow()
        {
            MainWindow window = new MainWindow();

            // Shutdown is called explicitly, so closing this window ends the application whatever
            // ShutdownMode is set to.
            window.Closed += (o, e) =>
            {
                Current.Shutdown();
            };

            return window;
        }
    }
}
