/*
 * Implements a node of a tree diagram as a WPF control placed on a Canvas: a text box, a button
 * panel above it, and two index text blocks that live beside it on the same canvas. Placement is
 * driven by TopCenter, whose setter clamps the point so the node stays inside the canvas and then
 * moves the control, its links and its index blocks. Most user actions are not carried out here
 * but raised as events for the owner to handle: drag, delete, link start and end, selection, font
 * change, text change and menu open/close. The node saves and restores itself through
 * IXmlSerializable, reading font values back only after ParseXamlValue has checked their XAML.
 * Index text and fonts can be captured with MakeSnapshot and later restored or compared against
 * the live state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Drarenor.Controls;
using Drarenor.Utils;
using FontDialogSample;
using Microsoft.Samples.CustomControls;
using TreeBuilder.Settings;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace TreeBuilder
{
    public partial class TreeNode : UserControl, INode, IXmlSerializable, IPrintable, IBindable, IMenuChangeableObject
    {
        /// <summary>
        /// Raised only after the main font dialog is accepted; the node does not apply the chosen
        /// font to its own text box, which is left to handlers.
        /// </summary>
        public event Action<object, FontChangedEventArgs> FontChanged;
        protected virtual void OnFontChanged(object sender, FontChangedEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation; the other On* methods use the same
            // pattern.
            var handler = FontChanged;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Raised from DragButton_MouseDown with the pointer position measured against the node's
        /// parent, so handlers get canvas coordinates.
        /// </summary>
        public event Action<object, DragInitEventArgs> DragInit;
        protected virtual void OnDragInit(object sender, DragInitEventArgs args)
        {
            Action<object, DragInitEventArgs> handler = DragInit;
            if (handler != null) handler(sender, args);
        }

        /// <summary>
        /// Returns the live list, so callers attach and detach links by changing it directly; every
        /// entry is refreshed whenever the node moves.
        /// </summary>
        public List<IBinder> Links
        {
            get { return _links; }
        }

        /// <summary>
        /// Holds each IndexBlock created by InitializeAdorner or read by ReadXml, so that
        /// OnTopCenterChanged can move them along with the node.
        /// </summary>
        private readonly List<IAdorner> _adorners = new List<IAdorner>();
        private readonly List<IBinder> _links = new List<IBinder>();

        public static readonly DependencyProperty IsBeingLinkedProperty =
            DependencyProperty.Register(
            "IsBeingLinked",
            typeof(bool),
            typeof(TreeNode),
            new UIPropertyMetadata(false));
        public bool IsBeingLinked
        {
            get { return (bool)GetValue(IsBeingLinkedProperty); }
            set { SetValue(IsBeingLinkedProperty, value); }
        }

        /// <summary>
        /// The node never removes itself; the delete button only raises this event.
        /// </summary>
        public event Action<object, EventArgs> Delete;
        protected virtual void OnDelete(object sender)
        {
            Action<object, EventArgs> handler = Delete;
            if (handler != null) handler(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Carries a factory rather than a link, so each button press yields a new LineLink,
        /// ArrowLink or TriangleLink instance.
        /// </summary>
        public event Action<object, InitBindingEventArgs> InitBinding;
        protected virtual void OnInitBinding(object sender, InitBindingEventArgs e)
        {
            var handler = InitBinding;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Raised on a left click in the text box with this node as the target of a pending link.
        /// </summary>
        public event Action<object, CompleteBindingEventArgs> CompleteBinding;
        protected virtual void OnCompleteBinding(object sender, CompleteBindingEventArgs e)
        {
            var handler = CompleteBinding;
            if (handler != null) handler(sender, e);
        }


        public static readonly DependencyProperty IsBeingDraggedProperty =
            DependencyProperty.Register(
            "IsBeingDragged",
            typeof(bool),
            typeof(TreeNode),
            new UIPropertyMetadata(false));
        public bool IsBeingDragged
        {
            get { return (bool)GetValue(IsBeingDraggedProperty); }
            // The dimming runs only through this CLR setter; a value set with SetValue, a style or
            // a binding changes the property without touching opacity.
            set
            {
                SetValue(IsBeingDraggedProperty, value);

                if (value)
                {
                    // Buttons drop to 0.1 and the text to 0.5 while dragged; the else branch
                    // restores both to 1.
                    foreach (var button in ButtonPanel.Children.OfType<Button>())
                    {
                        button.Opacity = 0.1;
                    }

                    TextBox.Opacity = 0.5;
                }
                else
                {
                    foreach (var button in ButtonPanel.Children.OfType<Button>())
                    {
                        button.Opacity = 1;
                    }

                    TextBox.Opacity = 1;
                }
            }
        }

        public Point? Offset { get; set; }

        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public Rect Location
        {
            // The rectangle covers just the text box: its left edge is taken from LeftCenter, so a
            // wider button panel is allowed for, and its top sits below the button panel.
            get
            {
                var left = LeftCenter.X;
                var top = Canvas.GetTop(this) + ButtonPanel.ActualHeight;
                var width = TextBox.ActualWidth;
                var height = TextBox.ActualHeight;

                return new Rect(left, top, width, height);
            }
        }

        public static readonly DependencyProperty TopCenterProperty =
            DependencyProperty.Register(
            "TopCenter",
            typeof(Point),
            typeof(TreeNode),
            new UIPropertyMetadata(new Point()));
        public Point TopCenter
        {
            get { return (Point)GetValue(TopCenterProperty); }
            // Clamps the point so the node cannot leave the canvas on the left or top. Example:
            // ActualWidth 120, text box 80 and panel height 20 give a minimum X of 60, so a value
            // of (10, 5) is stored as (60, 20).
            set
            {
                var textBoxWidth = TextBox.ActualWidth;
                var textPanelWidth = ActualWidth;

                var maxWidth = Math.Max(textBoxWidth, textPanelWidth);
                var maxCenterX = maxWidth / 2;

                var centerX = Math.Max(value.X, 0 + maxCenterX);
                var centerY = Math.Max(value.Y, 0 + ButtonPanel.ActualHeight);
                var centerPoint = new Point(centerX, centerY);

                SetValue(TopCenterProperty, centerPoint);

                // No property-changed callback is registered, so placement happens only here and
                // in the text and size handlers.
                OnTopCenterChanged();
            }
        }

        /// <summary>
        /// TopCenter marks the top middle of the text box. With TopCenter (60, 20), ActualWidth 120
        /// and panel height 20, the control is placed at Left 0, Top 0.
        /// </summary>
        public virtual void OnTopCenterChanged()
        {
            Canvas.SetLeft(this, TopCenter.X - (ActualWidth / 2));
            Canvas.SetTop(this, Math.Max(TopCenter.Y, 0) - ButtonPanel.ActualHeight);

            // Links and index blocks compute their points from this node's position, so they are
            // refreshed after every move.
            _links.ForEach(x => x.RefreshPoints());
            _adorners.ForEach(x => x.RefreshPoints());
        }

        public double ButtonPanelHeight
        {
            get { return ButtonPanel.ActualHeight; }
        }

        private bool _needsCanvasAlignment = true;
        /// <summary>
        /// Only stored here; it defaults to true and nothing in this class reads it.
        /// </summary>
        public bool NeedsCanvasAlignment
        {
            get { return _needsCanvasAlignment; }
            set { _needsCanvasAlignment = value; }
        }

        public System.Windows.Point Center
        {
            // Y is the canvas top plus the panel height, which after OnTopCenterChanged equals
            // TopCenter.Y: the top edge of the text box, not its vertical middle.
            get
            {
                var x = TopCenter.X;
                var y = Canvas.GetTop(this) + ButtonPanel.ActualHeight;

                return new System.Windows.Point(x, y);
            }
        }

        public System.Windows.Point BottomCenter
        {
            // Uses the full control height, so this is the bottom edge of the text box beneath the
            // panel.
            get
            {
                var x = TopCenter.X;
                var y = Canvas.GetTop(this) + ActualHeight;

                return new Point(x, y);
            }
        }

        public System.Windows.Point RightCenter
        {
            // Gives the right edge of the text box, on the assumption that it is centred under a
            // wider panel. Example: Left 0, panel 100, text box 60 gives 100 - 20 = 80, the right
            // edge of a box spanning 20 to 80.
            get
            {
                var x = Canvas.GetLeft(this) + Math.Max(TextBox.ActualWidth, ButtonPanel.ActualWidth);
                if (ButtonPanel.ActualWidth > TextBox.ActualWidth)
                {
                    x -= (ButtonPanel.ActualWidth - TextBox.ActualWidth) / 2;
                }
                var y = Canvas.GetTop(this) + ButtonPanel.ActualHeight + TextBox.ActualHeight / 2;

                return new Point(x, y);
            }
        }

        public System.Windows.Point LeftCenter
        {
            // The mirror of RightCenter: with the same numbers x = 0 + 20 = 20. When the text box
            // is the wider element, the plain canvas left is used.
            get
            {
                var x = Canvas.GetLeft(this);
                if (ButtonPanel.ActualWidth > TextBox.ActualWidth)
                {
                    x += (ButtonPanel.ActualWidth - TextBox.ActualWidth) / 2;
                }
                var y = Canvas.GetTop(this) + ButtonPanel.ActualHeight + TextBox.ActualHeight / 2;

                return new Point(x, y);
            }
        }

        /// <summary>
        /// A new id is generated for every node; ReadXml replaces it with the saved one.
        /// </summary>
        private Guid _guid = Guid.NewGuid();

        #region Selection

        /// <summary>
        /// Raised when the node gains focus while unselected, and on every Ctrl+click whatever the
        /// current state.
        /// </summary>
        public event Action<object, SelectionEventArgs> Selected;
        protected virtual void OnSelected(object sender, SelectionEventArgs e)
        {
            Action<object, SelectionEventArgs> handler = Selected;
            if (handler != null) handler(sender, e);
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TreeNode), new PropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            // The redraw lets the selection ellipse follow the new value; its IsActive already
            // tracks IsSelected through the binding set in InitializeSelectionAdorners.
            set
            {
                SetValue(IsSelectedProperty, value);
                InvalidateAdorners();
            }
        }

        #endregion Selection

        /// <summary>
        /// Applies the default node font to the text box, with a null font family in the settings
        /// falling back to the control's own family, then creates both index blocks.
        /// </summary>
        public TreeNode()
        {
            InitializeComponent();
            Initialize(
                NodeSettings.Default.FontColor,
                NodeSettings.Default.FontFamily ?? FontFamily,
                NodeSettings.Default.FontSize,
                NodeSettings.Default.FontStretch,
                NodeSettings.Default.FontStyle,
                NodeSettings.Default.FontWeight,
                NodeSettings.Default.TextDecorations);
            InitializeAdorners();

            // Reset after setup so the node starts in the placeholder state the keyboard-focus
            // handlers rely on, even if TextBox_TextChanged ran during initialisation.
            _textWasChanged = false;
        }

        /// <summary>
        /// False means the text box still holds the placeholder, which focus clears and losing
        /// focus puts back. TextBox_TextChanged sets it to true.
        /// </summary>
        private bool _textWasChanged = false;

        /// <summary>
        /// Public, so ContextMenu_Closed, the font buttons and the snapshot methods act on whatever
        /// block is currently assigned, including one replaced by ReadXml.
        /// </summary>
        public IndexBlock UpperIndexAdorner;

        public IndexBlock LowerIndexAdorner;

        /// <summary>
        /// The ref parameter lets the callers assign the UpperIndexAdorner or LowerIndexAdorner
        /// field directly; each new block is pointed back at this node and registered for
        /// repositioning.
        /// </summary>
        private void InitializeAdorner(ref IndexBlock indexBlock,
            IndexTypes indexType,
            Color fontColor,
            FontFamily fontFamily,
            double fontSize,
            FontStretch fontStretch,
            FontStyle fontStyle,
            FontWeight fontWeight,
            TextDecorationCollection textDecorations)
        {
            indexBlock = CreateIndex(
                indexType,
                new SolidColorBrush(fontColor),
                fontFamily,
                fontSize,
                fontStretch,
                fontStyle,
                fontWeight,
                textDecorations);

            indexBlock.Element = this;
            _adorners.Add(indexBlock);
        }

        private void InitializeAdorner(ref IndexBlock indexBlock, IndexTypes indexType)
        {
            // Chooses the settings group for the index type. Any type other than Lower, including
            // unknown ones, gets the upper-index settings.
            switch (indexType)
            {
                case IndexTypes.Upper:
                    InitializeAdorner(
                        ref indexBlock,
                        indexType,
                        IndexSettings.Default.UpperFontColor,
                        IndexSettings.Default.UpperFontFamily ?? FontFamily,
                        IndexSettings.Default.UpperFontSize,
                        IndexSettings.Default.UpperFontStretch,
                        IndexSettings.Default.UpperFontStyle,
                        IndexSettings.Default.UpperFontWeight,
                        IndexSettings.Default.UpperTextDecorations);
                    break;

                case IndexTypes.Lower:
                    InitializeAdorner(
                        ref indexBlock,
                        indexType,
                        IndexSettings.Default.LowerFontColor,
                        IndexSettings.Default.LowerFontFamily ?? FontFamily,
                        IndexSettings.Default.LowerFontSize,
                        IndexSettings.Default.LowerFontStretch,
                        IndexSettings.Default.LowerFontStyle,
                        IndexSettings.Default.LowerFontWeight,
                        IndexSettings.Default.LowerTextDecorations);
                    break;

                default:
                    InitializeAdorner(
                        ref indexBlock,
                        indexType,
                        IndexSettings.Default.UpperFontColor,
                        IndexSettings.Default.UpperFontFamily ?? FontFamily,
                        IndexSettings.Default.UpperFontSize,
                        IndexSettings.Default.UpperFontStretch,
                        IndexSettings.Default.UpperFontStyle,
                        IndexSettings.Default.UpperFontWeight,
                        IndexSettings.Default.UpperTextDecorations);
                    break;
            }
        }

        private void InitializeAdorners()
        {
            InitializeAdorner(ref UpperIndexAdorner, IndexTypes.Upper);
            InitializeAdorner(ref LowerIndexAdorner, IndexTypes.Lower);
        }

        /// <summary>
        /// The block starts with empty text, so SerializeIndex leaves it out until text is entered.
        /// </summary>
        private IndexBlock CreateIndex(IndexTypes type, Brush brush, FontFamily fontFamily, double fontSize, FontStretch fontStretch, FontStyle fontStyle, FontWeight fontWeight, TextDecorationCollection decorations)
        {
            var index = new IndexBlock()
            {
                IndexType = type
            };

            Font.ApplyFont(index.TextBlock, brush, fontFamily, fontSize, fontStretch, fontStyle, fontWeight, decorations);
            index.TextBlock.Text = "";

            return index;
        }

        /// <summary>
        /// Styles only the main text box; index blocks get their fonts in CreateIndex.
        /// </summary>
        private void Initialize(
            Color fontColor,
            FontFamily fontFamily,
            double fontSize,
            FontStretch fontStretch,
            FontStyle fontStyle,
            FontWeight fontWeight,
            TextDecorationCollection textDecorations)
        {
            Font.ApplyFont(TextBox, new SolidColorBrush(fontColor), fontFamily, fontSize, fontStretch, fontStyle, fontWeight, textDecorations);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Marks every double-click handled, so ancestors that honour Handled do not act on a
            // double-click made on a node.
            e.Handled = true;
        }

        #region Text
        /// <summary>
        /// Raised once per edit session from TextBox_OnLostKeyboardFocus with the old and new text,
        /// not on each keystroke.
        /// </summary>
        public event Action<object, NodeTextChangedEventArgs> TextChanged;
        protected virtual void OnTextChanged(object sender, NodeTextChangedEventArgs args)
        {
            Action<object, NodeTextChangedEventArgs> handler = TextChanged;
            if (handler != null)
                handler(sender, args);
        }
        #endregion

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Assigning the property to itself reruns the clamp and placement with the new width.
            // Example: growing from 120 to 160 wide keeps TopCenter.X and moves Left 20 to the
            // left, so the node stays centred.
            TopCenter = TopCenter;
            _textWasChanged = true;
        }

        /// <summary>
        /// Exposes the logical parent, the same element that OnVisualParentChanged casts to Canvas.
        /// </summary>
        DependencyObject INode.Parent
        {
            get { return Parent; }
        }

        event DragEventHandler INode.DragOver
        {
            // Forwards subscriptions to the control's own UIElement.DragOver event.
            add
            {
                DragOver += value;
            }
            remove
            {
                DragOver -= value;
            }
        }

        private void DragButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The cast requires the parent to be a UIElement.
            OnDragInit(sender, new DragInitEventArgs(this, e.GetPosition((UIElement)Parent)));
            // Giving the drag button focus keeps the panel visible, because Node_LostFocus skips
            // hiding it while DragButton.IsFocused is true.
            DragButton.Focus();
            e.Handled = true;
        }

        private void Node_GotFocus(object sender, RoutedEventArgs e)
        {
            ButtonPanel.Visibility = Visibility.Visible;
            // The IsSelected check stops repeated Selected events as focus moves between the
            // node's own children.
            if (!IsSelected)
            {
                OnSelected(sender, new SelectionEventArgs(this));
            }
        }

        private void Node_LostFocus(object sender, RoutedEventArgs e)
        {
            // The panel stays visible while the pointer is over it or the drag button is focused,
            // so pressing a panel button does not make it disappear.
            if (!ButtonPanel.IsMouseOver && !DragButton.IsFocused)
            {
                ButtonPanel.Visibility = Visibility.Hidden;
            }
        }

        private void InvalidateAdorners()
        {
            // There is no adorner layer before the text box sits under an adorner decorator, so in
            // that case nothing is redrawn.
            var adornerLayer = AdornerLayer.GetAdornerLayer(TextBox);
            if (adornerLayer == null)
                return;

            var adorners = adornerLayer.GetAdorners(TextBox);

            if (adorners == null) return;

            foreach (var adorner in adorners)
            {
                adorner.InvalidateVisual();
            }
        }

        private void TextBox_DragOver(object sender, DragEventArgs e)
        {
            OnDragOver(e);
        }

        private void TextBox_PreviewDrop(object sender, DragEventArgs e)
        {
            // Handling the drop in the preview phase keeps the text box's built-in drop behaviour
            // from inserting the dragged data as text.
            e.Handled = true;
        }



        private void FontButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The dialog opens showing the text box's current font. A cancelled or null dialog
            // result leaves everything unchanged.
            var fontChooser = new FontChooser();
            Font.ApplyFont(fontChooser,
                TextBox.Foreground,
                TextBox.FontFamily,
                TextBox.FontSize,
                TextBox.FontStretch,
                TextBox.FontStyle,
                TextBox.FontWeight,
                TextBox.TextDecorations);

            if (!(fontChooser.ShowDialog() ?? false))
            {
                return;
            }

            var font = Font.ExtractFont(fontChooser);
            OnFontChanged(sender, new FontChangedEventArgs(font));
        }

        private void ButtonPanel_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            OnDelete(sender);
        }

        private void LineButton_Click(object sender, RoutedEventArgs e)
        {
            // The lambda is passed to InitBinding so a handler can create the LineLink when the
            // link is actually built.
            OnInitBinding(sender, new InitBindingEventArgs(() => new LineLink()));
        }


        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click in the open context menu is routed here too; focusing the text box would
            // close the menu, so such clicks are left to the menu.
            if (TextBox.ContextMenu.IsOpen)
                return;
            // Raised on every other left click, before the Ctrl check. A pending link can therefore
            // complete on this node whether or not Ctrl is held.
            OnCompleteBinding(sender, new CompleteBindingEventArgs(this));
            // With Ctrl held the click only raises selection; marking it handled and returning
            // keeps the text box from taking focus or moving the caret.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                OnSelected(sender, new SelectionEventArgs(this));
                e.Handled = true;

                return;
            }

            // Focusing here leads to Node_GotFocus and TextBox_OnGotKeyboardFocus, which show the
            // panel and clear the placeholder.
            TextBox.Focus();
        }

        private void TextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A text box size change moves every anchor computed from ActualWidth, so the clamp
            // and the canvas placement are redone with the new sizes.
            TopCenter = TopCenter;
            OnTopCenterChanged();
        }

        private void ArrowButton_Click(object sender, RoutedEventArgs e)
        {
            OnInitBinding(sender, new InitBindingEventArgs(() => new ArrowLink()));
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Returning null is the usual IXmlSerializable convention when no schema is provided.
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Loads the node's whole subtree and expects the element names that WriteXml writes. A
            // missing Text, font, TopCenter or Guid element makes Element return null, and the
            // .Value access then throws.
            var temp = XDocument.Load(reader);
            var temp1 = temp.Root;

            TextBox.Text = temp1.Element("Text").Value;
            // Every font value is a XAML string, so each passes through ParseXamlValue's checks
            // before it is turned into an object.
            TextBox.FontFamily = (FontFamily)ParseXamlValue(temp1.Element("FontFamily").Value);
            // WriteXml formats the size in the current culture. Replacing commas lets "12,5" parse
            // invariantly as 12.5.
            TextBox.FontSize = double.Parse(temp1.Element("FontSize").Value.Replace(",", "."), CultureInfo.InvariantCulture);
            TextBox.FontStretch = (FontStretch)ParseXamlValue(temp1.Element("FontStretch").Value);
            TextBox.FontStyle = (FontStyle)ParseXamlValue(temp1.Element("FontStyle").Value);
            TextBox.FontWeight = (FontWeight)ParseXamlValue(temp1.Element("FontWeight").Value);
            TextBox.TextDecorations = (TextDecorationCollection)ParseXamlValue(temp1.Element("TextDecorations").Value);
            TextBox.Foreground = (Brush)ParseXamlValue(temp1.Element("Foreground").Value);
            // A missing index element means its text was empty when saved, because SerializeIndex
            // skips such blocks, so a fresh block with the default index font is built instead.
            if (temp1.Element("UpperIndex") == null)
            {
                InitializeAdorner(ref UpperIndexAdorner, IndexTypes.Upper);
            }
            else
            {
                // The element's Value un-escapes the serialized IndexBlock text that
                // SerializeIndex stored as text content.
                UpperIndexAdorner = XmlSerializationUtility.Deserialize<IndexBlock>(temp1.Element("UpperIndex").Value);
                _adorners.Add(UpperIndexAdorner);
                UpperIndexAdorner.Element = this;
            }
            if (temp1.Element("LowerIndex") == null)
            {
                InitializeAdorner(ref LowerIndexAdorner, IndexTypes.Lower);
            }
            else
            {
                LowerIndexAdorner = XmlSerializationUtility.Deserialize<IndexBlock>(temp1.Element("LowerIndex").Value);
                _adorners.Add(LowerIndexAdorner);
                LowerIndexAdorner.Element = this;
            }
            // Assigned through the setter, so the saved point is clamped and the node is placed on
            // the canvas.
            TopCenter = XmlSerializationUtility.Deserialize<Point>(temp1.Element("TopCenter").Value);
            Guid = XmlSerializationUtility.Deserialize<Guid>(temp1.Element("Guid").Value);
        }

        /// <summary>
        /// The WPF presentation XAML namespace; ParseXamlValue rejects any element outside it.
        /// </summary>
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// Checks a XAML fragment before XamlReader.Parse sees it: no processing instructions
        /// anywhere, and for every element, the root included, a name in the presentation namespace
        /// that names a public type accepted by Font.IsFontXamlType. For example,
        /// &lt;SolidColorBrush Color="#FF000000"/&gt; passes, while an attribute value such as
        /// "{x:Null}" is rejected. Malformed XML throws from XElement.Parse; a failed check throws
        /// XamlParseException.
        /// </summary>
        private static object ParseXamlValue(string xaml)
        {
            var root = XElement.Parse(xaml);
            var assembly = typeof(Brush).Assembly;

            if (root.DescendantNodes().OfType<XProcessingInstruction>().Any())
                throw new XamlParseException("Unexpected processing instruction in font value.");

            foreach (var element in root.DescendantsAndSelf())
            {
                // Property-element names such as SolidColorBrush.Color are cut at the first dot,
                // so the owning type is the one checked.
                var typeName = element.Name.LocalName.Split('.')[0];
                // A name is accepted only if it resolves to a public type in the assembly that
                // defines Brush, under System.Windows.Media or System.Windows, that a font's values
                // are built of. Any other name fails the check below.
                var type = assembly.GetType("System.Windows.Media." + typeName) ?? assembly.GetType("System.Windows." + typeName);
                if (element.Name.NamespaceName != PresentationNamespace || type == null || !type.IsPublic || !Font.IsFontXamlType(type))
                    throw new XamlParseException("Unexpected element " + element.Name + " in font value.");

                // Namespace declarations are allowed. Any other attribute must be unqualified and
                // must not begin with "{", which rules out markup extensions and the "{}" escape.
                if (element.Attributes().Any(a => !a.IsNamespaceDeclaration &&
                    (a.Name.Namespace != XNamespace.None || a.Value.TrimStart().StartsWith("{"))))
                    throw new XamlParseException("Unexpected attribute in font value.");
            }

            return XamlReader.Parse(xaml);
        }

        /// <summary>
        /// Writes child elements in the order and with the names ReadXml looks up. Font values are
        /// saved as XAML strings, which WriteElementString escapes and ReadXml gets back through
        /// Value.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // Written raw so that xml:space="preserve" keeps leading and trailing whitespace;
            // SecurityElement.Escape escapes the characters that XML does not allow in text.
            writer.WriteRaw("<Text xml:space=\"preserve\">" + SecurityElement.Escape(TextBox.Text) + "</Text>");
            writer.WriteElementString("FontFamily", XamlWriter.Save(TextBox.FontFamily));
            // Uses the current culture's decimal separator, which is why ReadXml turns commas into
            // dots.
            writer.WriteElementString("FontSize", TextBox.FontSize.ToString());
            writer.WriteElementString("FontStretch", XamlWriter.Save(TextBox.FontStretch));
            writer.WriteElementString("FontStyle", XamlWriter.Save(TextBox.FontStyle));
            writer.WriteElementString("FontWeight", XamlWriter.Save(TextBox.FontWeight));
            writer.WriteElementString("TextDecorations", XamlWriter.Save(TextBox.TextDecorations));
            writer.WriteElementString("Foreground", XamlWriter.Save(TextBox.Foreground));
            SerializeIndex(writer, "UpperIndex", UpperIndexAdorner);
            SerializeIndex(writer, "LowerIndex", LowerIndexAdorner);
            writer.WriteElementString("TopCenter", XmlSerializationUtility.Serialize(TopCenter));
            writer.WriteElementString("Guid", XmlSerializationUtility.Serialize(Guid));
        }

        /// <summary>
        /// A block with null or empty text is left out entirely; otherwise its serialized form is
        /// added as escaped text content of an element with the given name.
        /// </summary>
        private static void SerializeIndex(XmlWriter writer, string name, IndexBlock index)
        {
            if (String.IsNullOrEmpty(index.TextBlock.Text))
                return;

            var element = new XElement(name);
            element.Add(XmlSerializationUtility.Serialize(index));
            writer.WriteRaw(element.ToString());
        }

        public static readonly DependencyProperty IsBeingPrintedProperty =
            DependencyProperty.Register("IsBeingPrinted", typeof(bool), typeof(TreeNode), new UIPropertyMetadata(false));
        public bool IsBeingPrinted
        {
            get { return (bool)GetValue(IsBeingPrintedProperty); }
            set { SetValue(IsBeingPrintedProperty, value); }
        }

        private void TriangleButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the line and arrow buttons, this passes the node rather than the clicked
            // button as the sender.
            OnInitBinding(this, new InitBindingEventArgs(() => new TriangleLink()));
        }

        private void UpperIndexFontBtn_Click(object sender, RoutedEventArgs e)
        {
            var fontChooser = new FontChooser();
            Font.ApplyFont(fontChooser,
                UpperIndexAdorner.TextBlock.Foreground,
                UpperIndexAdorner.TextBlock.FontFamily,
                UpperIndexAdorner.TextBlock.FontSize,
                UpperIndexAdorner.TextBlock.FontStretch,
                UpperIndexAdorner.TextBlock.FontStyle,
                UpperIndexAdorner.TextBlock.FontWeight,
                UpperIndexAdorner.TextBlock.TextDecorations);

            // A cancelled dialog returns before any events are raised.
            if (!(fontChooser.ShowDialog() ?? false))
            {
                return;
            }

            // The change is bracketed by the same MenuOpened/MenuClosed pair the context menu
            // raises, so listeners handle the font change the way they handle a menu edit.
            OnMenuOpened(sender, new MenuChangesEventArgs(this));
            Font.ApplyFont(fontChooser, UpperIndexAdorner.TextBlock);
            OnMenuClosed(sender, new MenuChangesEventArgs(this));
        }

        private void LowerIndexFontBtn_Click(object sender, RoutedEventArgs e)
        {
            var fontChooser = new FontChooser();
            Font.ApplyFont(fontChooser,
                LowerIndexAdorner.TextBlock.Foreground,
                LowerIndexAdorner.TextBlock.FontFamily,
                LowerIndexAdorner.TextBlock.FontSize,
                LowerIndexAdorner.TextBlock.FontStretch,
                LowerIndexAdorner.TextBlock.FontStyle,
                LowerIndexAdorner.TextBlock.FontWeight,
                LowerIndexAdorner.TextBlock.TextDecorations);

            // Works like the upper-index handler, but on the lower block.
            if (!(fontChooser.ShowDialog() ?? false))
            {
                return;
            }

            OnMenuOpened(sender, new MenuChangesEventArgs(this));
            Font.ApplyFont(fontChooser, LowerIndexAdorner.TextBlock);
            OnMenuClosed(sender, new MenuChangesEventArgs(this));
        }

        /// <summary>
        /// Keeps both index blocks as siblings of the node: they are removed from the old parent
        /// and added to the new one. Both parents must be Canvas, or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            if (UpperIndexAdorner != null)
            {
                if (oldParent != null)
                {
                    ((Canvas)oldParent).Children.Remove(UpperIndexAdorner);
                }
                // The inequality check stops a block from being added again to the canvas it was
                // just removed from.
                if (Parent != null && Parent != oldParent)
                {
                    ((Canvas)Parent).Children.Add(UpperIndexAdorner);
                }
            }

            // The null checks cover calls made before InitializeAdorners has created the blocks.
            if (LowerIndexAdorner == null)
                return;

            if (oldParent != null)
            {
                ((Canvas)oldParent).Children.Remove(LowerIndexAdorner);
            }

            if (Parent != null && Parent != oldParent)
            {
                ((Canvas)Parent).Children.Add(LowerIndexAdorner);
            }
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // The menu edits the text boxes, and they are copied into the blocks only when the
            // menu closes, before MenuClosed is raised.
            UpperIndexAdorner.TextBlock.Text = UpperIndexBox.Text;
            LowerIndexAdorner.TextBlock.Text = LowerIndexBox.Text;

            OnMenuClosed(sender, new MenuChangesEventArgs(this));
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Loads the menu's text boxes from the blocks before MenuOpened is raised, so a
            // snapshot taken then matches what the menu shows.
            UpperIndexBox.Text = UpperIndexAdorner.TextBlock.Text;
            LowerIndexBox.Text = LowerIndexAdorner.TextBlock.Text;

            OnMenuOpened(sender, new MenuChangesEventArgs(this));
        }

        /// <summary>
        /// Relies on an adorner layer above the text box; GetAdornerLayer returns null before one
        /// exists, which is why this runs from the Loaded handler.
        /// </summary>
        public void InitializeSelectionAdorners()
        {
            var layer = AdornerLayer.GetAdornerLayer(TextBox);
            var selectionAdorner = new EllipseAdorner(TextBox);
            // Binding IsActive to this node's IsSelected lets the ellipse show and hide with
            // selection without any further calls.
            var binding = new Binding("IsSelected")
            {
                Source = this
            };
            selectionAdorner.SetBinding(EllipseAdorner.IsActiveProperty, binding);
            layer.Add(selectionAdorner);
        }

        private void TextBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            InitializeSelectionAdorners();
        }

        /// <summary>
        /// Captures only index text and fonts under four keys that RestoreSnapshop and
        /// DetectChanges read; the main text is not included.
        /// </summary>
        public Dictionary<string, object> MakeSnapshot()
        {
            return new Dictionary<string, object>()
            {
                {"UpperAdornerText", UpperIndexAdorner.TextBlock.Text},
                {"UpperIndexFont", Font.ExtractFont(UpperIndexAdorner.TextBlock)},

                {"LowerAdornerText", LowerIndexAdorner.TextBlock.Text},
                {"LowerIndexFont", Font.ExtractFont(LowerIndexAdorner.TextBlock)}
            };
        }

        /// <summary>
        /// Each key is optional, so a partial snapshot restores only the entries it contains.
        /// </summary>
        public void RestoreSnapshop(Dictionary<string, object> snapshot)
        {
            if (snapshot.ContainsKey("UpperAdornerText"))
            {
                UpperIndexAdorner.TextBlock.Text = (string)snapshot["UpperAdornerText"];
            }

            if (snapshot.ContainsKey("LowerAdornerText"))
            {
                LowerIndexAdorner.TextBlock.Text = (string)snapshot["LowerAdornerText"];
            }

            if (snapshot.ContainsKey("UpperIndexFont"))
            {
                Font.ApplyFont(UpperIndexAdorner.TextBlock, (Font)snapshot["UpperIndexFont"]);
            }

            if (snapshot.ContainsKey("LowerIndexFont"))
            {
                Font.ApplyFont(LowerIndexAdorner.TextBlock, (Font)snapshot["LowerIndexFont"]);
            }
        }

        /// <summary>
        /// Returns true at the first difference, checking the two texts before the two fonts; an
        /// empty snapshot gives false. Fonts are compared with Font.Equals on a freshly extracted
        /// Font.
        /// </summary>
        public bool DetectChanges(Dictionary<string, object> snapshot)
        {
            if (snapshot.ContainsKey("UpperAdornerText") && UpperIndexAdorner.TextBlock.Text != (string)snapshot["UpperAdornerText"])
            {
                return true;
            }

            if (snapshot.ContainsKey("LowerAdornerText") && LowerIndexAdorner.TextBlock.Text != (string)snapshot["LowerAdornerText"])
            {
                return true;
            }

            if (snapshot.ContainsKey("UpperIndexFont") && !Font.ExtractFont(UpperIndexAdorner.TextBlock).Equals((Font)snapshot["UpperIndexFont"]))
            {
                return true;
            }

            if (snapshot.ContainsKey("LowerIndexFont") && !Font.ExtractFont(LowerIndexAdorner.TextBlock).Equals((Font)snapshot["LowerIndexFont"]))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Raised when the context menu opens and before an index font is applied.
        /// </summary>
        public event Action<object, MenuChangesEventArgs> MenuOpened;
        protected virtual void OnMenuOpened(object sender, MenuChangesEventArgs e)
        {
            var handler = MenuOpened;
            if (handler != null) handler(sender, e);
        }

        public event Action<object, MenuChangesEventArgs> MenuClosed;
        protected virtual void OnMenuClosed(object sender, MenuChangesEventArgs e)
        {
            var handler = MenuClosed;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Holds the text present when the current edit began; it is compared with the final text
        /// on focus loss.
        /// </summary>
        private string _previousText = "";

        private void TextBox_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus left without an edit, so the placeholder is restored. The assignment may run
            // TextBox_TextChanged and set the flag, which is why it is cleared again straight
            // after.
            if (!_textWasChanged)
            {
                TextBox.Text = "Enter the text";
                _textWasChanged = false;
                return;
            }

            var newText = TextBox.Text;
            var oldText = _previousText;
            // Reports only text that differs from the text held when editing began.
            if (newText == oldText)
                return;
            // Old and new text are reported together so a handler can record the edit; the stored
            // text then moves on to the new value.
            OnTextChanged(sender, new NodeTextChangedEventArgs(this, oldText, newText));
            _previousText = newText;

        }

        private void TextBox_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The first focus clears the placeholder. Resetting the flag after the assignment
            // undoes any change that TextBox_TextChanged makes for it, so the node counts as
            // unedited until the user types.
            if (!_textWasChanged)
            {
                TextBox.Text = "";
                _textWasChanged = false;
            }
            // A loaded, pasted or undone text is where this edit begins.
            _previousText = TextBox.Text;
        }
    }
}
