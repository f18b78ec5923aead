/*
 * Draws a closed triangle between two nodes, with its apex at the bottom centre of the upper node
 * and its base along the lower node's centre line. Callers set From and To, then call
 * RefreshPoints. The constructor and ReadXml both go through Initialize, which sets the stroke,
 * the stored thickness and the menu's name scope. While the pointer is over a solid line, the line
 * is drawn wider and the stored width is kept in RealThickness. Menu opening, menu closing,
 * printing and snapshots all work from that stored width, not the widened one. Menu edits raise
 * MenuOpened and MenuClosed around each change, so subscribers can take a snapshot with
 * MakeSnapshot and compare it later with DetectChanges.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Drarenor.Controls;
using Microsoft.Samples.CustomControls;

namespace TreeBuilder {
    /// <summary>
    /// Interaction logic for TriangleLink.xaml
    /// </summary>
    public partial class TriangleLink: IBinder, IMenuChangeableObject, INameScope, IPrintable, IXmlSerializable {
        #region IBidner implementation

        #region Metodos

        public void RefreshPoints() {
            // A link with a missing end is hidden and keeps the points it had before.
            if (From == null || To == null) {
                Visibility = Visibility.Hidden;
                return;
            }

            // The points are rebuilt from scratch on every call, so nothing from an earlier layout
            // is left behind.
            Line.Points.Clear();

            Point start;
            Point control;
            Point end;
            // The base is raised by the stroke thickness so the line sits just above the lower
            // node's centre line.
            double offset = Line.StrokeThickness;
            // Example: thickness 2, From.BottomCenter (50,40), To.Center.Y 100, To.LeftCenter.X 20
            // and To.RightCenter.X 80. Because 98 > 40, the points are (50,40), (20,98), (80,98)
            // and (50,40).
            if (To.Center.Y - offset > From.BottomCenter.Y) {
                start = new Point(From.BottomCenter.X, From.BottomCenter.Y);
                control = new Point(To.LeftCenter.X, To.Center.Y - offset);
                end = new Point(To.RightCenter.X, To.Center.Y - offset);
            }
            else if (From.Center.Y - offset > To.BottomCenter.Y) {
                start = new Point(To.BottomCenter.X, To.BottomCenter.Y);
                control = new Point(From.LeftCenter.X, From.Center.Y - offset);
                end = new Point(From.RightCenter.X, From.Center.Y - offset);
            }
            else {
                // When the nodes overlap vertically there is no clear upper node, so the link is
                // collapsed instead.
                Visibility = Visibility.Collapsed;
                return;
            }

            Visibility = Visibility.Visible;
            // The start point is added again at the end to close the triangle.
            new[] { start, control, end, start }.ToList().ForEach(x => Line.Points.Add(x));
        }

        #endregion

        public INode From { get; set; }

        public INode To { get; set; }

        #endregion

        #region events

        public event Action<object, DeleteBinderEventArgs> Delete;
        /// <summary>
        /// The delegate is copied to a local first, so an unsubscribe between the null check and
        /// the call cannot cause a null call.
        /// </summary>
        protected virtual void OnDelete(object sender, DeleteBinderEventArgs e) {
            var handler = Delete;
            if (handler != null)
                handler(sender, e);
        }

        #endregion

        #region handlers

        private void ColorMenuItemGrid_MouseLeftButtonUp(object sender, RoutedEventArgs routedEventArgs) {
            var dialog = new ColorPickerDialog();
            // This cast relies on the stroke being a SolidColorBrush, which Initialize and this
            // handler both assign.
            dialog.StartingColor = ((SolidColorBrush)Line.Stroke).Color;
            var result = dialog.ShowDialog();
            // Returns without any change when the dialog is cancelled or closed without a result.
            if (!result.HasValue || !result.Value)
                return;

            // The stroke change is wrapped in open and close events, giving subscribers a before
            // and an after point for this edit.
            OnMenuOpened(sender, new MenuChangesEventArgs(this));
            Line.Stroke = new SolidColorBrush(dialog.SelectedColor);
            OnMenuClosed(sender, new MenuChangesEventArgs(this));
        }

        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e) {
            // Raises Delete with this link and nulls for the other two arguments.
            OnDelete(sender, new DeleteBinderEventArgs(this, null, null));
        }

        private bool ValidateDoubleCollection(string arg) {
            return ValidatableTextBox.ValidateDoubleCollection(arg);
        }

        private bool ValidateDouble(string arg) {
            return ValidatableTextBox.ValidateDouble(arg);
        }

        #endregion

        #region fields

        /// <summary>
        /// Backs the INameScope members below. FindName throws KeyNotFoundException for an unknown
        /// name, and RegisterName throws ArgumentException for a name that is already registered.
        /// </summary>
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        #endregion

        #region IBinder mambers

        // Using a DependencyProperty as the backing store for IsBeingPrinted.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsBeingPrintedProperty =
            DependencyProperty.Register("IsBeingPrinted", typeof(bool), typeof(TriangleLink),
                                        new UIPropertyMetadata(false));

        public bool IsBeingPrinted
        {
            get { return (bool)GetValue(IsBeingPrintedProperty); }
            set {
                SetValue(IsBeingPrintedProperty, value);
                // When printing starts during a hover, the line goes back to its stored width so
                // the printout shows the real thickness.
                if (value && _thicknessChanged) {
                    NormalizeThickness();
                }
            }
        }

        #endregion

        #region constructors

        public TriangleLink() {
            InitializeComponent();
            // A new link takes its stroke, thickness and dashes from the saved triangle settings.
            Initialize(Settings.TriangleSettings.Default.Stroke,
                       Settings.TriangleSettings.Default.Thickness,
                       Settings.TriangleSettings.Default.DashStyle);
        }

        #endregion

        #region functions

        private void Initialize(Color color, double thickness, DoubleCollection dashArray) {
            Line.Stroke = new SolidColorBrush(color);
            Line.StrokeThickness = thickness;
            // The stored width is set together with the stroke, so hover handling and snapshots
            // start from the same value.
            RealThickness = thickness;
            Line.StrokeDashArray = dashArray;

            // Names registered under Menu are resolved through this object's INameScope, which
            // means they are stored in _items.
            NameScope.SetNameScope(Menu, this);
        }

        #endregion

        #region INameScope realization

        object INameScope.FindName(string name) {
            return _items[name];
        }

        void INameScope.RegisterName(string name, object scopedElement) {
            _items.Add(name, scopedElement);
        }

        void INameScope.UnregisterName(string name) {
            _items.Remove(name);
        }

        #endregion

        #region IXmlSerializable member

        public XmlSchema GetSchema() {
            return null;
        }

        public void ReadXml(XmlReader reader) {
            // Reads the whole element. From and To are not read here.
            var xdoc = XDocument.Load(reader);
            var root = xdoc.Root;
            var color = ParseColor(root.Element("Color").Value);
            // Commas are replaced so that a value written under a comma-decimal culture, such as
            // "1,5", parses as 1.5.
            var thickness = Double.Parse(root.Element("Thickness").Value.Replace(",", "."), CultureInfo.InvariantCulture);
            var dashStyle = DoubleCollection.Parse(root.Element("DashStyle").Value.Replace(",", "."));
            Initialize(color, thickness, dashStyle);
        }

        private static Color ParseColor(string text) {
            var value = text.Trim();
            // Accepts either a plain colour string or an element of the kind XamlWriter.Save
            // writes, and takes that element's text.
            if (value.StartsWith("<"))
                value = XElement.Parse(value).Value.Trim();
            return (Color)ColorConverter.ConvertFromString(value);
        }

        public void WriteXml(XmlWriter writer) {
            writer.WriteElementString("Color", XamlWriter.Save(((SolidColorBrush)Line.Stroke).Color));
            // ToString uses the current culture, which is why ReadXml converts commas back to
            // periods.
            writer.WriteElementString("Thickness", Line.StrokeThickness.ToString());
            // A null dash array is written as an empty string.
            writer.WriteElementString("DashStyle", Line.StrokeDashArray == null ? "" : Line.StrokeDashArray.ToString());
            // Both ends must be set, because each is saved by its node Guid.
            writer.WriteElementString("From", From.Guid.ToString());
            writer.WriteElementString("To", To.Guid.ToString());
        }

        #endregion

        /// <summary>
        /// The menu's thickness box edits the line's own stroke, so a hover widening ends first,
        /// and the stroke it leaves becomes RealThickness unless a new hover has taken it already.
        /// </summary>
        private void Menu_OnOpened(object sender, RoutedEventArgs e) {
            if (_thicknessChanged)
                NormalizeThickness();
            // The thickness is normalized before MenuOpened is raised, so subscribers see the line
            // at its real width.
            OnMenuOpened(this, new MenuChangesEventArgs(this));
        }

        private void Menu_OnClosed(object sender, RoutedEventArgs e) {
            // Outside a hover, the current stroke, which may have just been edited in the menu, is
            // committed as the stored width before MenuClosed lets subscribers compare.
            if (!_thicknessChanged)
                RealThickness = Line.StrokeThickness;
            OnMenuClosed(this, new MenuChangesEventArgs(this));
        }

        #region Thickness management on mouse ovr

        private double _realThickness;
        public double RealThickness {
            get { return _realThickness; }
            private set { _realThickness = value; }
        }

        /// <summary>
        /// True only while a hover widening is in effect, meaning StrokeThickness no longer equals
        /// RealThickness.
        /// </summary>
        private bool _thicknessChanged;

        protected override void OnMouseEnter(MouseEventArgs e) {
            base.OnMouseEnter(e);
            // Dashed lines are not widened on hover.
            if (Line.StrokeDashArray != null && Line.StrokeDashArray.Count > 0)
                return;
            RealThickness = Line.StrokeThickness;
            _thicknessChanged = true;
            // Example: thickness 1 becomes max(3,5) = 5, and thickness 4 becomes 6.
            Line.StrokeThickness = Math.Max(Line.StrokeThickness + 2, 5);
        }

        protected override void OnMouseLeave(MouseEventArgs e) {
            base.OnMouseLeave(e);
            if (_thicknessChanged)
                NormalizeThickness();
        }

        private void NormalizeThickness() {
            Line.StrokeThickness = RealThickness;
            _thicknessChanged = false;
        }

        #endregion

        #region menu handlers for thickness and dash style

        private bool ValidateThickness(string arg) {
            if (!ValidatableTextBox.ValidateDouble(arg))
                return false;
            double value;
            // Either a comma or a period is accepted as the decimal separator.
            if (!double.TryParse(arg.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                return false;
            // Both bounds are inclusive.
            return value <= Settings.ApplicationSettings.Default.MaxBinderThickness &&
                   value >= Settings.ApplicationSettings.Default.MinBinderThickness;
        }

        private bool ParseDoubleCollection(string arg) {
            return ValidatableTextBox.ParseDoubleCollection(arg);
        }

        #endregion

        #region IMenuChangeable realisation

        public Dictionary<string, object> MakeSnapshot() {
            return new Dictionary<string, object> {
                {"Thickness", RealThickness},
                {"Dashes", Line.StrokeDashArray},
                {"Brush", Line.Stroke}
            };
        }

        /// <summary>
        /// Only keys present in the snapshot are restored. Thickness is restored to RealThickness
        /// and to the line's StrokeThickness.
        /// </summary>
        public void RestoreSnapshop(Dictionary<string, object> snapshot) {
            if (snapshot.ContainsKey("Thickness") && (RealThickness != (double)snapshot["Thickness"]))
                Line.StrokeThickness = RealThickness = (double)snapshot["Thickness"];
            // DoubleCollection and Brush are compared by reference, so a new object with equal
            // values still counts as different.
            if (snapshot.ContainsKey("Dashes") && (Line.StrokeDashArray != (DoubleCollection)snapshot["Dashes"]))
                Line.StrokeDashArray = (DoubleCollection)snapshot["Dashes"];
            if (snapshot.ContainsKey("Brush") && (Line.Stroke != (Brush)snapshot["Brush"]))
                Line.Stroke = (Brush)snapshot["Brush"];
        }

        public bool DetectChanges(Dictionary<string, object> snapshot) {
            // DetectChanges uses the same reference comparisons as RestoreSnapshop and returns
            // true at the first key that differs. Keys missing from the snapshot are ignored.
            if (snapshot.ContainsKey("Thickness") && (RealThickness != (double)snapshot["Thickness"]))
                return true;
            if (snapshot.ContainsKey("Dashes") && (Line.StrokeDashArray != (DoubleCollection)snapshot["Dashes"]))
                return true;
            if (snapshot.ContainsKey("Brush") && (Line.Stroke != (Brush)snapshot["Brush"]))
                return true;

            return false;
        }

        public event Action<object, MenuChangesEventArgs> MenuOpened;
        protected virtual void OnMenuOpened(object sender, MenuChangesEventArgs e) {
            var handler = MenuOpened;
            if (handler != null) handler(sender, e);
        }

        public event Action<object, MenuChangesEventArgs> MenuClosed;
        protected virtual void OnMenuClosed(object sender, MenuChangesEventArgs e) {
            var handler = MenuClosed;
            if (handler != null) handler(sender, e);
        }
        #endregion

    }
}
