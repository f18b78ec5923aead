/*
 * A WPF user control that draws a rounded-corner frame on a canvas, with a button panel above it
 * for starting links, dragging and deleting. Size and DesiredThickness flow through
 * NormalizePathThickness and RedrawFrame into the path geometry. TopCenter places the control on
 * the Canvas and refreshes every attached link. Pointer handlers raise selection, binding, drag
 * and delete events for a host to act on, and MenuOpened and MenuClosed bracket edits so that
 * MakeSnapshot, RestoreSnapshop and DetectChanges can record them. ReadXml and WriteXml persist
 * stroke, thickness, dashes, size, position and Guid, and ReadXml sets IsCreated, which gates the
 * hover and right-click behaviour.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Drarenor.Controls;
using Drarenor.Dialogs;
using Drarenor.Utils;
using Microsoft.Samples.CustomControls;
using TreeBuilder.Settings;


namespace TreeBuilder
{	
	public partial class NodeFrame : INode, IXmlSerializable, IPrintable, IBindable, INameScope, IMenuChangeableObject
	{
        /// <summary>
        /// Storage behind the INameScope members below, which the context menu uses to register and
        /// look up its named elements.
        /// </summary>
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();
        /// <summary>
        /// Links attached to this node. The list itself is exposed through Links, so callers add
        /// and remove entries directly, and each entry has RefreshPoints called whenever TopCenter
        /// moves the control.
        /// </summary>
        private List<IBinder> _links = new List<IBinder>();
        /// <summary>
        /// A new identity for each instance; ReadXml overwrites it with the stored value, so a node
        /// keeps its Guid across save and load.
        /// </summary>
        private Guid _guid = Guid.NewGuid();

        /// <summary>
        /// InitializeComponent must run before Initialize, because Initialize writes to MainPath
        /// and its context menu, which the markup creates.
        /// </summary>
        public NodeFrame()
        {
            NeedsCanvasAlignment = false;
            InitializeComponent();
            Initialize(FrameSettings.Default.Brush, FrameSettings.Default.Thickness, FrameSettings.Default.DashStyle);
        }
    
        /// <summary>
        /// Setting DesiredThickness here already normalizes the stroke and redraws the geometry. A
        /// null dash style becomes an empty collection, which OnMouseEnter treats as a solid line
        /// that may widen on hover.
        /// </summary>
        private void Initialize(Brush brush, double thickness, DoubleCollection dashStyle)
	    {
	        MainPath.Stroke = brush;
	        DesiredThickness = thickness;
	        MainPath.StrokeDashArray = dashStyle ?? new DoubleCollection();
		
            // With this control set as the context menu's name scope, names declared inside the
            // menu register into _items through the INameScope members.
            NameScope.SetNameScope(MainPath.ContextMenu, this);
	    }

        #region Events

        public event Action<object, EventArgs> Delete;

        protected virtual void OnDelete(object sender)
	    {
	        var handler = Delete;
	        if (handler != null) handler(sender, EventArgs.Empty);
	    }

        object INameScope.FindName(string name)
        {
            // The indexer throws KeyNotFoundException for a name that was never registered.
            return _items[name];
        }

        void INameScope.RegisterName(string name, object scopedElement)
        {
            // Dictionary.Add throws ArgumentException if the same name is registered twice.
            _items.Add(name, scopedElement);
        }

        void INameScope.UnregisterName(string name)
        {
            _items.Remove(name);
        }

        #endregion

        #region Печать

        public bool IsBeingPrinted            
	    {
            get
            {
                return (bool) GetValue(IsBeingPrintedProperty);
            }
	        set
	        {
                SetValue(IsBeingPrintedProperty, value);
	        }
	    }

        #endregion
        
        #region Перетаскивание элементов

        public event Action<object, DragInitEventArgs> DragInit;

        protected virtual void OnDragInit(object sender, DragInitEventArgs args)
        {
            var handler = DragInit;
            if (handler != null) handler(sender, args);
        }

        #endregion

        #region Связи
        public bool IsBeingLinked           
	    {
            get
            {
                return (bool) GetValue(IsBeingLinkedProperty);
            }
            set
            {
                SetValue(IsBeingLinkedProperty, value);
            }
	    }

        public event Action<object, InitBindingEventArgs> InitBinding;

        protected virtual void OnInitBinding(object sender, InitBindingEventArgs e)
        {
            var handler = InitBinding;
            if (handler != null) handler(sender, e);
        }

        public event Action<object, CompleteBindingEventArgs> CompleteBinding;

        protected virtual void OnCompleteBinding(object sender, CompleteBindingEventArgs e)
        {
            var handler = CompleteBinding;
            if (handler != null) handler(sender, e);
        }

        public List<IBinder> Links
        {
            get
            {
                return _links;
            }
        }
        #endregion

        #region Выделение

        /// <summary>
        /// Explicit backing delegate for the Selected event, raised from OnSelected.
        /// </summary>
        private Action<object, SelectionEventArgs> _selectionHandler;

	    public Point? Offset
	    {
	        get;
	        set;
	    }

	    public Guid Guid
	    {
	        get { return _guid; }
	        set { _guid = value; }
	    }

	    public event Action<object, SelectionEventArgs> Selected
        {
            add { _selectionHandler += value; }
            remove { _selectionHandler -= value; }
        }
        
        protected virtual void OnSelected(object sender, SelectionEventArgs e)
        {
            var handler = _selectionHandler;
            if (handler != null) handler(sender, e);
        }

        public bool IsSelected
        {
            get
            {
                return (bool) GetValue(IsSelectedProperty);
            }
            set
            {
                // The value is stored before InvalidateAdorners runs, because that method reads
                // IsSelected to decide whether to add or remove the adorner.
                SetValue(IsSelectedProperty, value);
                InvalidateAdorners();
            }
        }

        /// <summary>
        /// Does nothing until MainPath sits in an adorner layer and the adorner has been built on
        /// Loaded. The Contains check keeps repeated selection from adding the same adorner twice.
        /// </summary>
        private void InvalidateAdorners()
        {
            var layer = AdornerLayer.GetAdornerLayer(MainPath);
            if (layer == null) return;
            if (_adorner == null) return;

            var currentAdorners = layer.GetAdorners(MainPath);
            if (IsSelected)
            {
                if (currentAdorners == null || !currentAdorners.Contains(_adorner))
                {
                    layer.Add(_adorner);
                }
            }
            else
            {
                layer.Remove(_adorner);
            }
        }

	    public event Action<UndoableAction> MoveAndResizeComplete;

        protected virtual void OnMoveAndResizeComplete(UndoableAction obj)
	    {
	        var handler = MoveAndResizeComplete;
	        if (handler != null) handler(obj);
	    }

        /// <summary>
        /// Hands the adorner the button panel height and MinSize as they are at call time. Its
        /// MoveAndResizeComplete is forwarded through this control's event of the same name.
        /// </summary>
        public void InitializeSelectionAdorners()
	    {
	        _adorner = new ResizeAdorner(MainPath, this, ButtonPanelHeight, MinSize);
	        _adorner.MoveAndResizeComplete += OnMoveAndResizeComplete;
	    }

        /// <summary>
        /// Smallest frame the adorner allows: MinimalFrameSize plus half the stroke. For example, a
        /// setting of 10 with a stroke of 4 gives 12 by 12.
        /// </summary>
        public Size MinSize
	    {
	        get
	        {
                var offset = MainPath.StrokeThickness / 2;
                var size = ApplicationSettings.Default.MinimalFrameSize + offset;
	            return new Size(size, size);
	        }
	    }

	    #endregion

        #region Основной функционал

        private ResizeAdorner _adorner;

	    /// <summary>
	    /// Runs on Loaded, after layout, so the ButtonPanel height passed to the adorner has been
	    /// measured.
	    /// </summary>
	    private void MainPath_OnLoaded(object sender, RoutedEventArgs e)
	    {
            InitializeSelectionAdorners();
	    }

	    public bool IsCreated
        {
            get
            {
                return (bool) GetValue(IsCreatedProperty);
            }
            set
            {
                SetValue(IsCreatedProperty, value);
            }
        }

        /// <summary>
        /// The stroke the user asked for. The drawn stroke can be smaller, because
        /// NormalizePathThickness caps it by the frame size.
        /// </summary>
        public double DesiredThickness
        {
            get
            {
                return (double)GetValue(DesiredThicknessProperty);
            }
            set
            {
                SetValue(DesiredThicknessProperty, value);
                // The stroke follows at once, from the menu and from undo and redo alike.
                NormalizePathThickness();
                RedrawFrame();
            }
        }

        public Size Size
        {
            get
            {
                return (Size) GetValue(SizeProperty);
            }
            set
            {
                SetValue(SizeProperty, value);
                OnSizeChanged();
            }
        }

	    protected void OnSizeChanged()
	    {
            NormalizePathThickness();
	        RedrawFrame();
	    }

	    /// <summary>
	    /// Caps the stroke at a quarter of the shorter side, then raises it to at least
	    /// MinBinderThickness, so the lower bound wins. For example, Size 40x20 with
	    /// DesiredThickness 8 gives min(5, 8) = 5.
	    /// </summary>
	    private void NormalizePathThickness()
	    {
            MainPath.StrokeThickness = Math.Min(Math.Min(Size.Width, Size.Height) / 4, DesiredThickness);
            MainPath.StrokeThickness = Math.Max(MainPath.StrokeThickness, ApplicationSettings.Default.MinBinderThickness);
            // The stroke that MouseLeave puts back after a hover.
            RealThickness = MainPath.StrokeThickness;
	    }

	    /// <summary>
	    /// Keeps the stroke inside Size by insetting every point by half the stroke, and rounds
	    /// each corner with radius minOffset. For example, Size 100x60 with stroke 4 gives offset
	    /// 2, width 98 and height 58; with MinimalFrameSize 10, minOffset is 12, which stays below
	    /// the caps of 49 and 29.
	    /// </summary>
	    private void RedrawFrame()
	    {
            var offset = MainPath.StrokeThickness / 2;
            var minOffset = ApplicationSettings.Default.MinimalFrameSize + offset;

            var width = Size.Width - offset;
            var height = Size.Height - offset;
            
            // Для того чтобы сильно не сжимался фрейм, если он маленький после обработки 
            minOffset = Math.Min(minOffset, width/2);
            minOffset = Math.Min(minOffset, height/2);

            // The figure runs clockwise from the top-left: each straight edge stops minOffset
            // short of a corner, and a curve turns the corner.
            PathFigure.StartPoint = new Point(minOffset, offset);
            UpperLine.Point = new Point(width - minOffset, offset);
            // With both control points on the sharp corner, each curve cuts the corner into a
            // rounded quarter that ends minOffset along the next edge.
            UpperRightBezier.Point1 = new Point(width, offset);
            UpperRightBezier.Point2 = new Point(width, offset);
            UpperRightBezier.Point3 = new Point(width, minOffset);
            RightLine.Point = new Point(width, height - minOffset);
            LowerRightBezier.Point1 = new Point(width, height);
            LowerRightBezier.Point2 = new Point(width, height);
            LowerRightBezier.Point3 = new Point(width - minOffset, height);
            BottomLine.Point = new Point(minOffset, height);
            LowerLeftBezier.Point1 = new Point(offset, height);
            LowerLeftBezier.Point2 = new Point(offset, height);
            LowerLeftBezier.Point3 = new Point(offset, height - minOffset);
            LeftLine.Point = new Point(offset, minOffset);
            UpperLeftBezier.Point1 = new Point(offset, offset);
            UpperLeftBezier.Point2 = new Point(offset, offset);
            UpperLeftBezier.Point3 = new Point(minOffset, offset);
	    }

        public Point TopCenter
        {
            get
            {
                return (Point)GetValue(TopCenterProperty);
            }
            set
            {
                // X is clamped so the control's left edge, adjusted by half the difference between
                // the path width and the control width, cannot go below zero. Y may go as low as
                // minus the panel height. For example, a value of (5, -30) with width 80, equal
                // path width and panel height 20 is stored as (40, -20).
                double widthDiff = MainPath.ActualWidth - ActualWidth;
                double realWidthDiff = widthDiff / 2;
                double x = Math.Max(value.X, 0 + realWidthDiff + ActualWidth / 2);
                double y = Math.Max(value.Y, 0 - ButtonPanel.ActualHeight);
                SetValue(TopCenterProperty, new Point(x, y));
                OnTopCenterChanged();
            }
        }

	    /// <summary>
	    /// The frame's own rectangle below the button panel, starting where LeftCenter puts the
	    /// path's left edge.
	    /// </summary>
	    public Rect Location
	    {
	        get
	        {
	            var x = LeftCenter.X;
                var y = Canvas.GetTop(this) + ButtonPanel.ActualHeight;
	            var width = MainPath.ActualWidth;
	            var height = MainPath.ActualHeight;
	            return new Rect(x, y, width, height);
	        }
	    }

	    /// <summary>
	    /// The left edge is TopCenter.X minus half the width. The top is placed so that the frame's
	    /// top edge sits at TopCenter.Y but never above zero, with the panel above it. Links are
	    /// refreshed last, so their endpoints follow the new position.
	    /// </summary>
	    public virtual void OnTopCenterChanged()
        {
            Canvas.SetLeft(this, TopCenter.X - ActualWidth/2);
            Canvas.SetTop(this, Math.Max(TopCenter.Y, 0) - ButtonPanel.ActualHeight);
            _links.ForEach(x => x.RefreshPoints());
        }

        public double ButtonPanelHeight
        {
            get
            {
                return ButtonPanel.ActualHeight;
            }
        }

        public bool NeedsCanvasAlignment { get; set; }

        /// <summary>
        /// X comes from TopCenter, and Y is the frame's top edge just below the button panel, not
        /// its vertical middle.
        /// </summary>
        public Point Center
	    {
	        get
	        {
	            double x = TopCenter.X;
	            double y = Canvas.GetTop(this) + ButtonPanel.ActualHeight;
	            return new Point(x, y);
	        }
	    }

        /// <summary>
        /// Y is the bottom of the whole control, panel included.
        /// </summary>
        public Point BottomCenter
        {
            get
            {
                double x = TopCenter.X;
                double y = Canvas.GetTop(this) + ActualHeight;
                return new Point(x, y);
            }
        }

	    /// <summary>
	    /// When the panel is wider than the path, the path is centred under it, so half the excess
	    /// is removed. For example, a panel of 120 and a path of 80 give left + 120 − 20, the
	    /// path's right edge.
	    /// </summary>
	    public Point RightCenter
	    {
	        get
	        {
                double x = Canvas.GetLeft(this) + Math.Max(MainPath.ActualWidth, ButtonPanel.ActualWidth);
                if (ButtonPanel.ActualWidth > MainPath.ActualWidth)
	            {
	                x -= (ButtonPanel.ActualWidth - MainPath.ActualWidth)/2;
	            }
                double y = Canvas.GetTop(this) + ButtonPanel.ActualHeight + (MainPath.ActualHeight / 2);
	            return new Point(x, y);
	        }
	    }

	    /// <summary>
	    /// Mirrors RightCenter: the path starts half the panel's extra width to the right of the
	    /// control's left edge.
	    /// </summary>
	    public Point LeftCenter
	    {
            get
            {
                double x = Canvas.GetLeft(this);

                if (ButtonPanel.ActualWidth > MainPath.ActualWidth)
                {
                    x += (ButtonPanel.ActualWidth - MainPath.ActualWidth) / 2;
                }

                double y = Canvas.GetTop(this) + ButtonPanel.ActualHeight + (MainPath.ActualHeight / 2);
                return new Point(x, y);
            }
	    }

	    #endregion

        #region Сериализация

        /// <summary>
        /// Returning null follows the IXmlSerializable convention.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Loads the whole element and reads the children by name, so a missing child throws
        /// NullReferenceException at .Value. Initialize runs before Size, so the thickness is known
        /// when Size normalizes the stroke, and IsCreated is set last to enable hover and
        /// right-click.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var xDoc = XDocument.Load(reader);
            var xRoot = xDoc.Root;
            // ParseXamlValue accepts only a SolidColorBrush here, and other brush markup throws
            // XmlException.
            Brush brush = (SolidColorBrush) ParseXamlValue(xRoot.Element("Brush").Value, typeof(SolidColorBrush));
            // WriteXml uses the current culture, so a decimal comma may be stored. It is turned
            // into a dot before parsing with the invariant culture.
            var thickness = double.Parse(xRoot.Element("Thickness").Value.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
            var dashesStyle = DoubleCollection.Parse(xRoot.Element("DashStyle").Value.Replace(",", "."));
            Initialize(brush, thickness, dashesStyle);

            Size = (Size)ParseXamlValue(xRoot.Element("Size").Value, typeof(Size));
            TopCenter = XmlSerializationUtility.Deserialize<Point>(xRoot.Element("TopCenter").Value);
            Guid = XmlSerializationUtility.Deserialize<Guid>(xRoot.Element("Guid").Value);

            IsCreated = true;
        }

        /// <summary>
        /// Parses the root element and checks four things before XamlReader sees it: the element
        /// name matches the type; the namespace is the WPF presentation namespace or the type's own
        /// CLR namespace; there are no child elements; and no attribute value begins with a
        /// markup-extension brace. A mismatch, or a parsed object of another type, throws
        /// XmlException.
        /// </summary>
        private static object ParseXamlValue(string xaml, Type expectedType)
        {
            var element = XElement.Parse(xaml);
            var ns = element.Name.NamespaceName;
            // For Size this yields "clr-namespace:System.Windows;assembly=WindowsBase".
            var clrNamespace = "clr-namespace:" + expectedType.Namespace + ";assembly=" + expectedType.Assembly.GetName().Name;
            if (element.Name.LocalName != expectedType.Name
                || (ns != "http://schemas.microsoft.com/winfx/2006/xaml/presentation" && ns != clrNamespace)
                || element.HasElements
                || element.Attributes().Any(a => !a.IsNamespaceDeclaration && a.Value.TrimStart().StartsWith("{")))
            {
                throw new XmlException("Unexpected content for " + expectedType.Name + ".");
            }

            var value = XamlReader.Parse(xaml);
            if (!expectedType.IsInstanceOfType(value))
                throw new XmlException("Unexpected content for " + expectedType.Name + ".");
            return value;
        }

        /// <summary>
        /// Writes the six elements that ReadXml looks up by name. Brush and Size are saved as XAML,
        /// which ParseXamlValue later checks.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Brush", XamlWriter.Save(MainPath.Stroke));
            writer.WriteElementString("Thickness", DesiredThickness.ToString());
            writer.WriteElementString("DashStyle", MainPath.StrokeDashArray == null ? "" : MainPath.StrokeDashArray.ToString());
            writer.WriteElementString("Size", XamlWriter.Save(Size));
            writer.WriteElementString("TopCenter", XmlSerializationUtility.Serialize(TopCenter));
            writer.WriteElementString("Guid", XmlSerializationUtility.Serialize(Guid));
        }

        #endregion

        #region Прочее

        /// <summary>
        /// Passes a factory rather than a link, so the host creates the ArrowLink only when binding
        /// starts.
        /// </summary>
        private void ArrowButton_Click(object sender, RoutedEventArgs e)
        {
            OnInitBinding(sender, new InitBindingEventArgs(() => new ArrowLink()));
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            OnDelete(sender);
        }

        private void LineButton_Click(object sender, RoutedEventArgs e)
        {
            OnInitBinding(sender, new InitBindingEventArgs(() => new LineLink()));
        }

        private void TriangleButton_Click(object sender, RoutedEventArgs e)
        {
            OnInitBinding(sender, new InitBindingEventArgs(() => new TriangleLink()));
        }


        private void Rectangle_GotFocus(object sender, RoutedEventArgs e)
        {
            // The panel appears only while the frame has keyboard focus.
            ButtonPanel.Visibility = Visibility.Visible;
        }

        private void Rectangle_LostFocus(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the panel's layout space, so
            // ButtonPanel.ActualHeight, which the positioning code uses, stays the same.
            ButtonPanel.Visibility = Visibility.Hidden;
        }

	    /// <summary>
	    /// The stroke to put back when the hover ends.
	    /// </summary>
	    public double RealThickness
	    {
	        get { return _realThickness; }
	        private set { _realThickness = value; }
	    }

	    /// <summary>
	    /// True only while a hover has widened the stroke, so leaving without a prior widening
	    /// restores nothing.
	    /// </summary>
	    private bool _thicknessChanged;
	    private double _realThickness;

	    /// <summary>
	    /// Widens a created, solid frame by 2 while the pointer is over it. For example, 3 becomes
	    /// 5, and OnMouseLeave restores 3. Dashed frames and frames not yet created keep their
	    /// stroke.
	    /// </summary>
	    protected override void OnMouseEnter(MouseEventArgs e)
	    {
	        base.OnMouseEnter(e);

	        if (!IsCreated || (MainPath.StrokeDashArray != null && MainPath.StrokeDashArray.Count > 0))
	            return;

	        RealThickness = MainPath.StrokeThickness;
	        _thicknessChanged = true;
	        MainPath.StrokeThickness += 2;
	    }

	    protected override void OnMouseLeave(MouseEventArgs e)
	    {
	        base.OnMouseLeave(e);

	        if (!IsCreated)
	            return;

	        if (_thicknessChanged)
	        {
                NormalizeThickness();
	        }
	    }

	    private void NormalizeThickness()
	    {
	        MainPath.StrokeThickness = RealThickness;
	        _thicknessChanged = false;
	    }

        private void Rectangle_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A right-button release opens the context menu. Every release is marked handled, so
            // it does not reach elements further up.
            if (e.ChangedButton == MouseButton.Right && e.ButtonState == MouseButtonState.Released)
            {
                MainPath.ContextMenu.IsOpen = true;
            }
            e.Handled = true;
        }

        private void MainPath_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

	    private void MainPath_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
	    {
	        // Frames that are not yet created get no context menu. Focus comes first, so the
	        // button panel shows while the menu is open.
	        if (!IsCreated)
	            return;
	        Focus();
	        MainPath.ContextMenu.IsOpen = true;
            e.Handled = true;
	    }

	    private void MainPath_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
	    {
            // Swallowing the right-button press keeps it from ancestors; the release handler opens
            // the menu instead.
            e.Handled = true;
        }

        public bool IsBeingDragged            
	    {
            get
            {
                return (bool) GetValue(IsBeingDraggedProperty);
            }
            set
            {
                SetValue(IsBeingDraggedProperty, value);

                // While dragged, the buttons fade to 0.1 and the frame to 0.5, and both return to
                // full opacity afterwards.
                if (value)
                {
                    foreach (var b in ButtonPanel.Children.OfType<Button>())
                    {
                        b.Opacity = 0.1;
                    }
                    MainPath.Opacity = 0.5;
                }
                else
                {
                    foreach (var b in ButtonPanel.Children.OfType<Button>())
                    {
                        b.Opacity = 1;
                    }
                    MainPath.Opacity = 1;
                }
            }
        }

	    private void DragButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to the parent. A parent that is not an IInputElement
            // makes the cast throw InvalidCastException.
            OnDragInit(sender, new DragInitEventArgs(this, e.GetPosition((IInputElement)Parent)));
            e.Handled = true;
        }

        private void MainPath_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The binding event comes before selection, so a link in progress is completed on this
            // node before it becomes selected.
            OnCompleteBinding(sender, new CompleteBindingEventArgs(this));
            OnSelected(sender, new SelectionEventArgs(this));
            // Focus shows the button panel and takes the Delete key, as a right-click does.
            Focus();
			e.Handled = true;
        }

	    /// <summary>
	    /// A cancelled dialog returns without raising events. Otherwise MenuOpened and MenuClosed
	    /// bracket the stroke change, so listeners can snapshot before and after. The cast throws
	    /// InvalidCastException if the current stroke is not a SolidColorBrush.
	    /// </summary>
	    private void ColorMenuItemGrid_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            var dialog = new ColorPickerDialog();
            var mainBrush = (SolidColorBrush) MainPath.Stroke;
            dialog.StartingColor = mainBrush.Color;

            var dialogResult = dialog.ShowDialog();
            if (!dialogResult.HasValue || !dialogResult.Value) return;

            OnMenuOpened(sender, new MenuChangesEventArgs(this));
            MainPath.Stroke = new SolidColorBrush(dialog.SelectedColor);
            OnMenuClosed(this, new MenuChangesEventArgs(this));

            e.Handled = true;
        }

        #endregion

        #region Validation
        private bool ValidateDoubleCollection(string arg)
        {
            return ValidatableTextBox.ValidateDoubleCollection(arg);
        }


        private bool ValidateDouble(string arg)
        {
            return ValidatableTextBox.ValidateDouble(arg);
        }

        /// <summary>
        /// Accepts only numbers inside the MinBinderThickness–MaxBinderThickness range. A decimal
        /// comma is read as a dot, so "2,5" is checked as 2.5.
        /// </summary>
        private bool ValidateThickness(string arg)
        {
            if (!ValidatableTextBox.ValidateDouble(arg))
                return false;
            double val;
            if (!double.TryParse(arg.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                return false;
            return val <= ApplicationSettings.Default.MaxBinderThickness && val >= ApplicationSettings.Default.MinBinderThickness;
        }

        private bool ParseDoubleCollection(string arg)
        {
            return ValidatableTextBox.ParseDoubleCollection(arg);
        }
        #endregion

        /// <summary>
        /// Setting TopCenter to itself re-runs the clamping in its setter against the new widths
        /// and places the control again.
        /// </summary>
        private void MainPath_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TopCenter = TopCenter;
            OnTopCenterChanged();
        }

        /// <summary>
        /// Accepts any number at or above MinimalFrameSize, with no upper limit.
        /// </summary>
        private bool ValidateFrameSize(string arg)
        {
            if (!ValidatableTextBox.ParseDouble(arg))
                return false;

            var val = double.Parse(arg.Replace(",", "."), CultureInfo.InvariantCulture);

            if (val < ApplicationSettings.Default.MinimalFrameSize)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The new thickness is applied before MenuClosed, so listeners see the edited value.
        /// double.Parse throws FormatException if the box text is not a number.
        /// </summary>
        private void Menu_Closed(object sender, RoutedEventArgs e)
        {
            var desiredThickness = double.Parse(ThicknessBox.Text.Replace(",", "."), CultureInfo.InvariantCulture);
            DesiredThickness = desiredThickness;
            OnMenuClosed(sender, new MenuChangesEventArgs(this));
        }

        private void Menu_Opened(object sender, RoutedEventArgs e)
        {
            // The current-culture text written here is read back in Menu_Closed, which turns a
            // decimal comma into a dot.
            ThicknessBox.Text = DesiredThickness.ToString();
            OnMenuOpened(sender, new MenuChangesEventArgs(this));
        }

        #region patches
        /// <summary>
        /// Marks a mouse button event handled so that it does not route further.
        /// </summary>
        private void HandleEvent(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// Size and thickness are boxed copies, while the dash collection and brush are stored as
        /// the same objects. Only replacing those objects, as the colour dialog does for the brush,
        /// shows up as a change.
        /// </summary>
        public Dictionary<string, object> MakeSnapshot()
        {
            return new Dictionary<string, object>
            {
                {"Size", Size},
                {"Thickness", DesiredThickness},
                {"Dashes", MainPath.StrokeDashArray},
                {"Brush", MainPath.Stroke}
            };
        }

        /// <summary>
        /// Applies only keys that are present and differ. Size and thickness go through their
        /// setters, which redraw the frame. Dashes and brush are compared as object references.
        /// </summary>
        public void RestoreSnapshop(Dictionary<string, object> snapshot)
        {
            if (snapshot.ContainsKey("Size") && Size != (Size)snapshot["Size"])
            {
                Size = (Size) snapshot["Size"];
            }

            if (snapshot.ContainsKey("Thickness") && DesiredThickness != (double)snapshot["Thickness"])
            {
                DesiredThickness = (double)snapshot["Thickness"];
            }

            if (snapshot.ContainsKey("Dashes") && MainPath.StrokeDashArray != snapshot["Dashes"])
            {
                MainPath.StrokeDashArray = (DoubleCollection)snapshot["Dashes"];
            }

            if (snapshot.ContainsKey("Brush") && MainPath.Stroke != snapshot["Brush"])
            {
                MainPath.Stroke = (Brush)snapshot["Brush"];
            }
        }

        /// <summary>
        /// Uses the same comparisons as RestoreSnapshop and returns true at the first difference.
        /// Keys missing from the snapshot are ignored, so an empty snapshot reports no change.
        /// </summary>
        public bool DetectChanges(Dictionary<string, object> snapshot)
        {
            if (snapshot.ContainsKey("Size") && Size != (Size)snapshot["Size"])
            {
                return true;
            }

            if (snapshot.ContainsKey("Thickness") && DesiredThickness != (double)snapshot["Thickness"])
            {
                return true;
            }

            if (snapshot.ContainsKey("Dashes") && MainPath.StrokeDashArray != snapshot["Dashes"])
            {
                return true;
            }

            if (snapshot.ContainsKey("Brush") && MainPath.Stroke != snapshot["Brush"])
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Raised when the context menu opens and before a colour change, giving listeners the
        /// state before an edit.
        /// </summary>
        public event Action<object, MenuChangesEventArgs> MenuOpened;

        protected virtual void OnMenuOpened(object sender, MenuChangesEventArgs e)
        {
            var handler = MenuOpened;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Raised after the menu's thickness is applied or after a colour change, giving listeners
        /// the state after the edit.
        /// </summary>
        public event Action<object, MenuChangesEventArgs> MenuClosed;

        protected virtual void OnMenuClosed(object sender, MenuChangesEventArgs e)
        {
            var handler = MenuClosed;
            if (handler != null) handler(sender, e);
        }
    }
}
