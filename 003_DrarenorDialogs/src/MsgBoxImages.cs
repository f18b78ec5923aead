/*
 * Supplies the stock message-box icons as bitmaps loaded from pack URIs inside the
 * Drarenor.Dialogs assembly, ready to pass as the image argument of MsgBox.Show.
 */
using System;
using System.Windows.Media.Imaging;

namespace Drarenor.Dialogs
{
    /// <summary>
    /// Every property read constructs a new BitmapImage, so no instance is cached or shared between
    /// calls.
    /// </summary>
    public static class MsgBoxImages
    {
        // Public Properties
        public static BitmapImage Information
        { get { return new BitmapImage(new Uri(@"pack://application:,,,/Drarenor.Dialogs;component/Images/Information.png")); } }
        public static BitmapImage Question
        { get { return new BitmapImage(new Uri(@"pack://application:,,,/Drarenor.Dialogs;component/Images/Question.png")); } }
        public static BitmapImage Shield
        { get { return new BitmapImage(new Uri(@"pack://application:,,,/Drarenor.Dialogs;component/Images/Shield.png")); } }
        public static BitmapImage Stop
        { get { return new BitmapImage(new Uri(@"pack://application:,,,/Drarenor.Dialogs;component/Images/Stop.png")); } }
        /// <summary>
        /// The pack URI resolves against the Drarenor.Dialogs assembly by name, so each PNG must be
        /// embedded there as a resource.
        /// </summary>
        public static BitmapImage Warning
        { get { return new BitmapImage(new Uri(@"pack://application:,,,/Drarenor.Dialogs;component/Images/Warning.png")); } }
    }
}
