/*
 * Draws a WPF line between two nodes and lets the user restyle, delete or serialize it. The
 * constructor applies the stroke defaults from LineSettings through Initialize, and RefreshPoints
 * places the line between anchor points chosen from the two nodes' positions. Hovering a solid
 * line makes it 2 units thicker, and leaving the line or printing it puts the stored thickness
 * back. Style changes made from the context menu are wrapped in a MenuOpened/MenuClosed pair, so a
 * listener can take MakeSnapshot before a change and call DetectChanges or RestoreSnapshop after
 * it. WriteXml stores the stroke, the endpoint Guids and the style; ReadXml reads back only the
 * style.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Drarenor.Controls;
using Microsoft.Samples.CustomControls;
using TreeBuilder.Settings;

namespace TreeBuilder {
	public partial class LineLink : UserControl, IBinder, IMenuChangeableObject, INameScope, IPrintable, IXmlSerializable {
		/// <summary>
		/// Словарик для INameScope
		/// </summary>
		private readonly Dictionary<string, object> _items = new Dictionary<string, object>();
		/// <summary>
		/// Thickness saved before the hover increase; it is only meaningful while _thicknessChanged
		/// is true.
		/// </summary>
		private double _realThickness;
		/// <summary>
		/// Set by OnMouseEnter and cleared by NormalizeThickness, so the saved thickness is
		/// restored at most once per hover.
		/// </summary>
		private bool _thicknessChanged;
		#region Properties
		public static readonly DependencyProperty IsBeingPrintedProperty
			= DependencyProperty.Register("IsBeingPrinted", typeof (bool), typeof (LineLink),
				new UIPropertyMetadata(false));
		#region IsBeingPrinted
		public bool IsBeingPrinted {
			get { return (bool)GetValue(IsBeingPrintedProperty); }
			// Only this CLR setter undoes the hover increase; a value set through SetValue or a
			// binding goes straight to the property and skips it.
			set {
				SetValue(IsBeingPrintedProperty, value);
				if (value && _thicknessChanged)
					NormalizeThickness();
			}
		}
		#endregion
		#region Source
		public INode From { get; set; }
		#endregion
		#region Destination
		public INode To { get; set; }
		#endregion
		/// <summary>
		/// Толщина линии до изменения
		/// </summary>
		public double RealThickness {
			get { return _realThickness; }
			private set { _realThickness = value; }
		}
		#endregion
		public LineLink() {
			InitializeComponent();
			Initialize(LineSettings.Default.Stroke, LineSettings.Default.Thickness, LineSettings.Default.DashStyle);
		}

		/// <summary>
		/// Also called by ReadXml, so loaded values replace the current brush, thickness and
		/// dashes; making this control the Menu's name scope sends name lookups there to _items.
		/// </summary>
		private void Initialize(Color color, double thickness, DoubleCollection dashArray) {
			Line.Stroke = new SolidColorBrush(color);
			Line.StrokeThickness = thickness;
			Line.StrokeDashArray = dashArray;
			NameScope.SetNameScope(Menu, this);
		}

		protected override void OnMouseEnter(MouseEventArgs e) {
			base.OnMouseEnter(e);
			// Dashed lines are not thickened; a null or empty dash array counts as solid.
			if (Line.StrokeDashArray != null && Line.StrokeDashArray.Count > 0)
				return;
			// For example, a thickness of 1 is saved and the line is drawn at 3 until the mouse
			// leaves.
			RealThickness = Line.StrokeThickness;
			_thicknessChanged = true;
			Line.StrokeThickness = Line.StrokeThickness + 2;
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
		#region Public members

		/// <summary>
		/// Chooses an anchor pair by comparing node positions; a missing node hides the line, and
		/// overlapping nodes collapse it, leaving Line's old coordinates in place.
		/// </summary>
		public void RefreshPoints() {
			if (From == null || To == null) {
				Visibility = Visibility.Hidden;
				return;
			}
			// Предполагается, что From - родитель, To - ребенок
			// Координаты точек, откуда будет идти линия
			double x1, y1, x2, y2;
			// To lies below From: the line runs from From's bottom centre down to To's centre,
			// e.g. bottom Y 40 to centre Y 100.
			if (To.Center.Y > From.BottomCenter.Y) {
				y1 = From.BottomCenter.Y;
				y2 = To.Center.Y;
				x1 = From.BottomCenter.X;
				x2 = To.Center.X;
			}
			else {
				// From lies below To: the roles swap and the line starts at To's bottom centre.
				if (From.Center.Y > To.BottomCenter.Y) {
					y1 = To.BottomCenter.Y;
					y2 = From.Center.Y;
					x1 = To.BottomCenter.X;
					x2 = From.Center.X;
				}
				else {
					// На одном уровне
					if (To.LeftCenter.X > From.RightCenter.X) {
						// To справа
						y1 = From.RightCenter.Y;
						// Same level with To to the right: the line joins From's right edge to
						// To's left edge.
						y2 = To.LeftCenter.Y;
						x1 = From.RightCenter.X;
						x2 = To.LeftCenter.X;
					}
					else {
						// If neither node is clear of the other horizontally, their boxes overlap
						// and no line is drawn.
						if (From.LeftCenter.X > To.RightCenter.X) {
							// To слева
							y1 = From.LeftCenter.Y;
							y2 = To.RightCenter.Y;
							x1 = From.LeftCenter.X;
							x2 = To.RightCenter.X;
						}
						else {
							Visibility = Visibility.Collapsed;
							return;
						}
					}
				}
			}
			// Visibility is set back to Visible only once all four coordinates are known.
			Visibility = Visibility.Visible;
			Line.X1 = x1;
			Line.Y1 = y1;
			Line.X2 = x2;
			Line.Y2 = y2;
		}
		#endregion

		#region Для удаления
		/// <summary>
		/// сработает, когда мы попытаемся удалить LineLink из Model2D
		/// </summary>
		public event Action<object, DeleteBinderEventArgs> Delete;

		
		protected virtual void OnDelete(object sender, DeleteBinderEventArgs e) {
			var handler = Delete;
			if (handler != null) handler(sender, e);
		}
		#endregion


		#region Событие при открытии меню
		/// <summary>
		/// Срабатывает при клике по элементу меню, который меняет объект
		/// Если меню открывают, то без изменений ничего не будет делаться
		/// </summary>
		public event Action<object, MenuChangesEventArgs> MenuOpened;


		protected virtual void OnMenuOpened(object sender, MenuChangesEventArgs e) {
			var handler = MenuOpened;
			if (handler != null) handler(sender, e);
		}
		#endregion
		#region Событие при закрытии меню
		/// <summary>
		/// Срабатывает при клике по элементу меню, который меняет объект
		/// Если меню открывают, то без изменений ничего не будет делаться
		/// </summary>
		public event Action<object, MenuChangesEventArgs> MenuClosed;


		protected virtual void OnMenuClosed(object sender, MenuChangesEventArgs e) {
			var handler = MenuClosed;
			if (handler != null) handler(sender, e);
		}
		#endregion

		#region Handlers
		#region Создание снимка объекта, для отслеживания изменений
		/// <summary>
		/// The brush and dash collection are stored as references, so a later comparison notices
		/// when a new object is assigned, as the colour dialog does.
		/// </summary>
		public Dictionary<string, object> MakeSnapshot() {
			return new Dictionary<string, object> {
				{"Thickness", Line.StrokeThickness},
				{"Dashes", Line.StrokeDashArray},
				{"Brush", Line.Stroke}
			};
		}

		/// <summary>
		/// Keys missing from the snapshot are skipped, and each property is set only when it
		/// differs from the stored value.
		/// </summary>
		public void RestoreSnapshop(Dictionary<string, object> snapshot) {
			if (snapshot.ContainsKey("Thickness") && Line.StrokeThickness != (double)snapshot["Thickness"])
				Line.StrokeThickness = (double)snapshot["Thickness"];

			if (snapshot.ContainsKey("Dashes") && Line.StrokeDashArray != (DoubleCollection)snapshot["Dashes"])
				Line.StrokeDashArray = (DoubleCollection)snapshot["Dashes"];

			if (snapshot.ContainsKey("Brush") && Line.Stroke != (Brush)snapshot["Brush"])
				Line.Stroke = (Brush)snapshot["Brush"];
		}

		/// <summary>
		/// Returns true at the first property that differs from the snapshot; keys absent from the
		/// snapshot are ignored.
		/// </summary>
		public bool DetectChanges(Dictionary<string, object> snapshot) {
			if (snapshot.ContainsKey("Thickness") && Line.StrokeThickness != (double)snapshot["Thickness"])
				return true;

			if (snapshot.ContainsKey("Dashes") && Line.StrokeDashArray != (DoubleCollection)snapshot["Dashes"])
				return true;

			if (snapshot.ContainsKey("Brush") && Line.Stroke != (Brush)snapshot["Brush"])
				return true;

			return false;
		}
		#endregion

		/// <summary>
		/// Both menu handlers pass this control as the sender, whichever menu item raised the
		/// event.
		/// </summary>
		private void Menu_OnOpened(object sender, RoutedEventArgs e) {
			OnMenuOpened(this, new MenuChangesEventArgs(this));
		}

		private void Menu_OnClosed(object sender, RoutedEventArgs e) {
			OnMenuClosed(this, new MenuChangesEventArgs(this));
		}

		#region INameScope :)
		object INameScope.FindName(string name) {
			// An unknown name throws KeyNotFoundException from the dictionary indexer.
			return _items[name];
		}

		void INameScope.RegisterName(string name, object scopedElement) {
			// Registering a name that is already present throws ArgumentException.
			_items.Add(name, scopedElement);
		}

		void INameScope.UnregisterName(string name) {
			_items.Remove(name);
		}
		#endregion

		#region Смена цвета
		/// <summary>
		/// Assumes the stroke is a SolidColorBrush; cancelling returns before either event is
		/// raised, while a confirmed colour is applied between MenuOpened and MenuClosed.
		/// </summary>
		private void ColorMenuItemGrid_MouseLeftButtonUp(object sender, RoutedEventArgs routedEventArgs) {
			var dg = new ColorPickerDialog();
			dg.StartingColor = ((SolidColorBrush) Line.Stroke).Color;
			var res = dg.ShowDialog();
			if (!res.HasValue || !res.Value) return;
			OnMenuOpened(this, new MenuChangesEventArgs(this));
			Line.Stroke = new SolidColorBrush(dg.SelectedColor);
			OnMenuClosed(this, new MenuChangesEventArgs(this));
		}

		#endregion

		private void DeleteMenuItem_Click(object sender, RoutedEventArgs e) {
			// The delete request carries this line as the binder, with both node arguments null.
			OnDelete(sender, new DeleteBinderEventArgs(this, null, null));
		}
		#endregion

		#region XmlSerializable members
		public XmlSchema GetSchema() {
			return null;
		}

		/// <summary>
		/// Expects Color, Thickness and DashStyle elements under the root; commas become dots so
		/// "2,5" parses as 2.5; From and To are not read here.
		/// </summary>
		public void ReadXml(XmlReader reader) {
			XDocument doc = XDocument.Load(reader);
			var root = doc.Root;
			Color color = ParseColor(root.Element("Color").Value);
			double thickness = double.Parse(root.Element("Thickness").Value.Replace(",", "."),
				CultureInfo.InvariantCulture);
			DoubleCollection dashStyle = DoubleCollection.Parse(root.Element("DashStyle").Value.Replace(",", "."));
			Initialize(color, thickness, dashStyle);
		}

		/// <summary>
		/// The Color element's text is itself XAML for a Color, so it is parsed a second time and
		/// only its inner colour string is converted.
		/// </summary>
		private static Color ParseColor(string text) {
			XElement element = XElement.Parse(text);
			if (element.Name.LocalName != "Color")
				throw new XmlException("Unexpected color element: " + element.Name.LocalName);
			return (Color) ColorConverter.ConvertFromString(element.Value.Trim());
		}

		/// <summary>
		/// From and To must be set, because their Guids are written; a null dash array is written
		/// as an empty string.
		/// </summary>
		public void WriteXml(XmlWriter writer) {
			writer.WriteElementString("Color", XamlWriter.Save(((SolidColorBrush) Line.Stroke).Color));
			writer.WriteElementString("Thickness", Line.StrokeThickness.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("DashStyle", Line.StrokeDashArray == null ? "" : Line.StrokeDashArray.ToString());
			writer.WriteElementString("From", From.Guid.ToString());
			writer.WriteElementString("To", To.Guid.ToString());
		}
		#endregion
		#region Validations
		private bool ValidateDoubleCollection(string arg) {
			return ValidatableTextBox.ValidateDoubleCollection(arg);
		}

		private bool ValidateDouble(string arg) {
			return ValidatableTextBox.ValidateDouble(arg);
		}

		/// <summary>
		/// Accepts text only if it parses and lies within the inclusive range from
		/// MinBinderThickness to MaxBinderThickness; "2,5" is checked as 2.5.
		/// </summary>
		private bool ValidateThickness(string arg) {
			if (!ValidatableTextBox.ValidateDouble(arg))
				return false;
			double res;
            if (!double.TryParse(arg.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out res))
				return false;
			return res <= ApplicationSettings.Default.MaxBinderThickness &&
				res >= ApplicationSettings.Default.MinBinderThickness;
		}

		private bool ParseDoubleCollection(string arg) {
			return ValidatableTextBox.ParseDoubleCollection(arg);
		}
		#endregion
	}
}
