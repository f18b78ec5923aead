namespace Drarenor.Dialogs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Yes also covers OK, and None also covers Cancel or closing the window, so callers cannot
    /// tell OK from Yes.
    /// </summary>
    public enum DialogResponse
    {
        None = 0,
        Yes = 1,
        No = 2
    }

    /// <summary>
    /// Values are single bits so they can be combined; the combined members are just unions of the
    /// single ones.
    /// </summary>
    [Flags]
    public enum MsgBoxButtons
    {
        None        = 0x00,
        Ok          = 0x01,
        Cancel      = 0x02,
        OkCancel    = Ok | Cancel,
        Yes         = 0x04,
        No          = 0x08,
        YesNo       = Yes | No,
        /// <summary>
        /// Combining flags does not set the order on screen; GetButtons always lays buttons out as
        /// OK, Yes, No, Cancel.
        /// </summary>
        YesNoCancel = Yes | No | Cancel
    }

	/// <summary>
	/// Interaction logic for MsgBox.xaml
	/// </summary>
    public sealed partial class MsgBox
    {
        // Private Class
        private static class ButtonsGenerator
        {
            // Private Variables
            private const int CommonWidth = 60;
            private static readonly Thickness CommonMargin = new Thickness(0,0,5,5);

            // Private Methods
            private static Button CreateButton(string text)
            {
                // Every button gets the same width and margin, which the MinWidth sum in
                // RefreshButtons relies on.
                Button button = new Button()
                {
                    Width = CommonWidth,
                    Content = text,
                    Margin = CommonMargin
                };
                
                return button;
            }

            // Public Properties
            public static Button Ok
            {
                // A new Button is made on each read, so each dialog owns its buttons and handlers
                // from one dialog never reach another.
                get
                {
                    Button okButton = CreateButton("OK");
                    // Enter presses this button; with OkYes both OK and Yes are marked default.
                    okButton.IsDefault = true;
                    return okButton;
                }
            }
            public static Button Cancel
            {
                get
                {
                    Button cancelButton = CreateButton("Cancel");
                    // Escape presses Cancel; without a Cancel button Escape does nothing and only
                    // closing the window leaves DialogResponse as None.
                    cancelButton.IsCancel = true;
                    return cancelButton;
                }
            }
            public static Button Yes
            {
                get
                {
                    Button yesButton = CreateButton("Yes");
                    yesButton.IsDefault = true;
                    return yesButton;
                }
            }
            /// <summary>
            /// No is neither default nor cancel, so it only responds to a click or focus.
            /// </summary>
            public static Button No { get { return CreateButton("No"); } }
        }

        private readonly object _msgBoxButtonsLocker = new object();

        private MsgBoxButtons _buttons = default(MsgBoxButtons);

        // Public Fields
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(MsgBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(MsgBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(MsgBox), new UIPropertyMetadata(null));

        // Constructors
        public MsgBox()
        {
            InitializeComponent();
        }

        // Public Properties
        /// <summary>
        /// Gets or sets the text of this MsgBox.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image of this MsgBox.
        /// </summary>
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            // Only setting through this property moves TextGrid; setting ImageProperty directly
            // changes the picture but leaves the layout as it was.
            set
            {
                // If the Image is set to null, hide it
                if (value == null)
                {
                    // Since in our design the Image is in the second colomn, we have to reset it to the first and set the colomn span to 2
                    Grid.SetColumn(TextGrid, 0);
                    // With no image the text spans both columns, so the empty Auto column takes no
                    // width beyond its margin.
                    Grid.SetColumnSpan(TextGrid, 2);
                }
                else
                {
                    // In this case, the picture is actually visible, so put the message back in its rightful place and set the colomn span back to 1
                    Grid.SetColumn(TextGrid, 1);
                    Grid.SetColumnSpan(TextGrid, 1);
                }

                SetValue(ImageProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the caption for this MsgBox dialog.
        /// </summary>
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set
            {
                // Only null hides the caption row; an empty string keeps the caption layout with
                // an empty caption.
                if (value == null)
                { 
                    // If the caption is going to be hidden, we need to restack the contents, put the MessageBlock into the first row and set the row span to 2
                    Grid.SetRow(MessageBlock, 0);
                    Grid.SetRowSpan(MessageBlock, 2);

                    // I guess we should also alter the margin of the MessageBlock
                    MessageBlock.Margin = new Thickness(10, 10, 10, 0);
                }
                else
                {
                    // If the caption will be visible, make sure it's back in its original place, put the MessageBlock into the second row and set the row span back to 1
                    Grid.SetRow(MessageBlock, 1);
                    Grid.SetRowSpan(MessageBlock, 1);

                    // ...and fix the margins of MessageBlock
                    MessageBlock.Margin = new Thickness(20, 0, 10, 10);
                }

                // The layout must change before the value is stored, and SetValue bypasses this,
                // so the layout only follows assignments made here.
                SetValue(CaptionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the buttons displayed.
        /// </summary>
        public MsgBoxButtons Buttons
        {
            get
            {
                return _buttons;
            }
            set
            {
                // The lock covers only this setter; RefreshButtons still touches WPF controls and
                // must run on the dispatcher thread.
                lock (_msgBoxButtonsLocker)
                {
                    _buttons = value;
                    RefreshButtons();
                }
            }
        }

        /// <summary>
        /// Clearing first stops repeated assignments from stacking duplicate buttons.
        /// </summary>
        private void RefreshButtons()
        {
            // Remove all the current buttons in the ButtonPanel
            ButtonPanel.Children.Clear();

            // Load the requested buttons into the panel
            foreach (Button button in GetButtons(Buttons))
            {
                ButtonPanel.Children.Add(button);
            }

            // Readjust the minimum width required for the buttons
            MinWidth = ButtonPanel.Children.OfType<Button>().Sum(x => x.Width + x.Margin.Left + x.Margin.Right) + 10;
        }

        /// <summary>
        /// Gets the user's response to this message in the form of an enumeration. Typically used for dialog boxes with no DialogResult properties.
        /// </summary>
        public DialogResponse DialogResponse { get; private set; }

        // Public Methods

        /// <summary>
        /// Shows the MessageBox with the requested properties.
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        /// <param name="caption">An optional caption for the message.</param>
        /// <param name="title">The title of the MsgBox dialog.</param>
        /// <param name="buttons">The MsgBoxButtons that will be displayed on the dialog.</param>
        /// <param name="image">An optional image to be shown next to the message.</param>
        /// <param name="owner">The owner of this child window.</param>
        /// <returns>The DialogResponse of the user's action.</returns>
        public static DialogResponse Show(string message, string caption = null, string title = null, MsgBoxButtons buttons = MsgBoxButtons.Ok, BitmapSource image = null, Window owner = null)
        {
            // Make sure title isn't null. The title MUST be an empty string, and not simply null.
            // We do this because Window's Title property will simply throw an error when it's set to null (as it should).
            if (title == null)
            {
                title = "";
            }

            // If there is no owner, try to find the next active window, and if that fails, the main window.
            if (owner == null)
            {
                // Picks the first active window in Application.Current.Windows; when none is
                // active the main window is used, which may also be null.
                owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(x => x.IsActive); // Find active window
                owner = owner ?? Application.Current.MainWindow;                        // Or set owner to the main window
            }

            // Caption and Image are set through their properties so the layout follows them;
            // Buttons fills the panel immediately.
            MsgBox mb = new MsgBox() { Caption = caption, Text = message, Buttons = buttons, Title = title, Image = image, Owner = owner };
            // Blocks until a button closes the dialog or the user closes the window.
            mb.ShowDialog();
            return mb.DialogResponse;
        }

        private IEnumerable<Button> GetButtons(MsgBoxButtons buttons)
        {
            if ((buttons & MsgBoxButtons.Ok) == MsgBoxButtons.Ok)
            {
                var okButton = ButtonsGenerator.Ok;
                // Setting DialogResult on a window shown by ShowDialog already closes it; Close is
                // then a further call.
                okButton.Click += (sender, args) => { DialogResult = true; DialogResponse = global::Drarenor.Dialogs.DialogResponse.Yes; Close(); };
                yield return okButton;
            }
            if ((buttons & MsgBoxButtons.Yes) == MsgBoxButtons.Yes)
            {
                var yesButton = ButtonsGenerator.Yes;
                yesButton.Click += (sender, args) => { DialogResult = true; DialogResponse = global::Drarenor.Dialogs.DialogResponse.Yes; Close(); };
                yield return yesButton;
            }
            if ((buttons & MsgBoxButtons.No) == MsgBoxButtons.No)
            {
                var noButton = ButtonsGenerator.No;
                noButton.Click += (sender, args) => { DialogResult = true; DialogResponse = global::Drarenor.Dialogs.DialogResponse.No; Close(); };
                yield return noButton;
            }
            if ((buttons & MsgBoxButtons.Cancel) == MsgBoxButtons.Cancel)
            {
                var cancelButton = ButtonsGenerator.Cancel;
                // Cancel reports DialogResult false and DialogResponse None, the same response as
                // closing the window.
                cancelButton.Click += (sender, args) => { DialogResult = false; DialogResponse = global::Drarenor.Dialogs.DialogResponse.None; Close(); };
                yield return cancelButton;
            }
        }
	}
}
