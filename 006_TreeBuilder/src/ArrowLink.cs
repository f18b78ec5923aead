/*
 * Draws a connector between two nodes. A line runs down from one node's bottom centre, an arc runs
 * across, and a line runs back up to the other node, where a separate head shape sits on the same
 * canvas. RefreshPoints builds all of this geometry from From, To, VerticalOffset and the head's
 * size, so it has to run again after any of them changes. The head is not a child of this control,
 * so OnVisualParentChanged moves it with the arrow, and bindings tie its visibility, size and
 * colour to the main path. The menu raises MenuOpened and MenuClosed around an edit, and the
 * snapshot methods let a caller compare or roll back the style.
 */
using Drarenor.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Globalization;
using Microsoft.Samples.CustomControls;
using TreeBuilder.Settings;

namespace TreeBuilder
{
	/// <summary>
	/// Interaction logic for ArrowLink.xaml
	/// </summary>
	public partial class ArrowLink : UserControl, IBinder, IMenuChangeableObject, INameScope, IPrintable, IXmlSerializable
	{
		public static readonly DependencyProperty BrushProperty =
			DependencyProperty.Register("Brush", typeof(Brush), typeof(ArrowLink), new UIPropertyMetadata(Brushes.Black));

		public static readonly DependencyProperty IsBeingPrintedProperty =
			DependencyProperty.Register("IsBeingPrinted", typeof(bool), typeof(ArrowLink), new UIPropertyMetadata(false));

		/// <summary>
		/// Kept as a field so Initialize can set it without the property's refresh running
		/// mid-setup.
		/// </summary>
		private double _verticalOffset;
		private ArrowHead _head;

		#region IBinder Members

		/// <summary>
		/// RefreshPoints and RefreshHeadPosition do nothing until these are set, and WriteXml needs
		/// both to be non-null.
		/// </summary>
		public INode From
		{
			get;
			set;
		}

		public INode To
		{
			get;
			set;
		}

		/// <summary>
		/// Смещение основной линии стрелки от базовой горизонтали
		/// </summary>
		public double VerticalOffset
		{
			get { return _verticalOffset; }
			set
			{
				_verticalOffset = value;
				RefreshPoints();
			}
		}

		/// <summary>
		/// Кисть
		/// </summary>
		public Brush Brush
		{
			get { return (Brush) GetValue(BrushProperty); }
			set { SetValue(BrushProperty, value); }
		}

		/// <summary>
		/// Наконечник стрелки
		/// </summary>
		public ArrowHead Head
		{
			get { return _head; }
			private set { _head = value; }
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);

			// The head is a sibling on the arrow's canvas, so it has to follow the arrow there.
			// Parent must be a Canvas or null, or the cast throws. The Parent != oldParent check
			// keeps the head from being added twice.
			if (_head != null)
			{
				if (oldParent != null)
					((Canvas) oldParent).Children.Remove(_head);

				if (Parent != null && Parent != oldParent)
					((Canvas)Parent).Children.Add(_head);

				RefreshHeadPosition();
			}
		}

		/// <summary>
		/// Обновляет координаты исходя из трансформаций и координат присоединённых элементов
		/// </summary>
		public void RefreshPoints()
		{
			if (From == null || To == null)
				return;

			var fromPosition = From.BottomCenter;
			var toPosition = To.BottomCenter;

			// Ends at the same X leave no horizontal span, so the arrow is hidden. The head is
			// bound to this Visibility and hides with it.
			if (fromPosition.X == toPosition.X)
			{
				Visibility = Visibility.Hidden;
				return;
			}

			Visibility = Visibility.Visible;

			// The horizontal run sits VerticalOffset plus the head's height below the lower end.
			// For example, ends at (10,50) and (100,80) with offset 20 and head height 8 give y =
			// 80 + 20 + 8 = 108.
			var y = Math.Max(fromPosition.Y + VerticalOffset, toPosition.Y + VerticalOffset) + _head.Height;

			FromLine.StartPoint = fromPosition;
			FromLine.EndPoint = new Point(fromPosition.X, y);

			ToLine.StartPoint = new Point(toPosition.X, y);
			// The head is placed first because the next line reads its top. In the example the
			// head's top is 80, so ToLine runs from (100,108) up to (100,88), the head's far edge.
			RefreshHeadPosition();
			ToLine.EndPoint = new Point(toPosition.X, Canvas.GetTop(_head) + _head.Height);

			// The arc always goes from the left end to the right end, whichever node is From. In
			// the example it runs from (10,108) to (100,108).
			if (fromPosition.X < toPosition.X)
			{
				ArcFigure.StartPoint = FromLine.EndPoint;
				ArcSegment.Point = ToLine.StartPoint;
			}
			else
			{
				ArcFigure.StartPoint = ToLine.StartPoint;
				ArcSegment.Point = FromLine.EndPoint;
			}
		}

		public event Action<object, DeleteBinderEventArgs> Delete;

		protected virtual void OnDelete(object sender, DeleteBinderEventArgs args)
		{
			Action<object, DeleteBinderEventArgs> evt = Delete;
			if (evt != null)
				evt(sender, args);
		}

		#endregion

		/// <summary>
		/// Centres the head on To's bottom centre, with its top at that point. With X = 100 and a
		/// head 10 wide, its left edge is at 95.
		/// </summary>
		private void RefreshHeadPosition()
		{
			if (To == null)
				return;

			Point toPosition = To.BottomCenter;
			double headWidth = _head.Width;

			Canvas.SetLeft(_head, toPosition.X - headWidth / 2);
			Canvas.SetTop(_head, toPosition.Y);
		}

		private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

		public ArrowLink()
		{
			InitializeComponent();

			Initialize(Settings.ArrowSettings.Default.Stroke, Settings.ArrowSettings.Default.Thickness, Settings.ArrowSettings.Default.DashStyle, Settings.ArrowSettings.Default.VerticalOffset);
		}

		/// <summary>
		/// Creates a new head each time it is called and binds it to this control and the main
		/// path. After that, changes to Visibility, StrokeThickness or Stroke reach the head with
		/// no further code.
		/// </summary>
		private void Initialize(Color stroke, double thickness, DoubleCollection dashStyle, double verticalOffset)
		{
			MainPath.Stroke = new SolidColorBrush(stroke);
			MainPath.StrokeThickness = thickness;
			MainPath.StrokeDashArray = dashStyle;
			_verticalOffset = verticalOffset;

			_head = new ArrowHead();

			Binding visibilityBinding = new Binding("Visibility") {Source = this};
			_head.SetBinding(VisibilityProperty, visibilityBinding);

			// Width and height share one binding, so the head stays square and is sized from the
			// stroke thickness.
			Binding binding = new Binding("StrokeThickness") {Source = MainPath, Converter = new ArrowHeadWidthConverter()};
			_head.SetBinding(WidthProperty, binding);
			_head.SetBinding(HeightProperty, binding);

			Binding brushBinding = new Binding("Stroke") {Source = MainPath};
			_head.SetBinding(ArrowHead.BrushProperty, brushBinding);

			_head.MouseRightButtonUp += Head_MouseRightButtonUp;
			AssignEmptyHandlers(_head);
			AssignEmptyHandlers(MainPath);

			// NameScope.SetNameScope необходим для работы элементов меню (иначе появится исключение)
			NameScope.SetNameScope(Menu, this);
		}

		/// <summary>
		/// Marks the mouse-down previews handled, so the matching bubbling MouseDown events reach
		/// ancestors already handled. Right-button-up is not covered, which lets the head still
		/// open the menu.
		/// </summary>
		private void AssignEmptyHandlers(UIElement element)
		{
			element.PreviewMouseDown += HandleEvent;
			element.PreviewMouseLeftButtonDown += HandleEvent;
			element.PreviewMouseRightButtonDown += HandleEvent;
		}

		private void HandleEvent(object sender, MouseEventArgs e)
		{
			e.Handled = true;
		}

		private void Head_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			Menu.IsOpen = true;
			e.Handled = true;
		}

		#region INameScope Members

		/// <summary>
		/// Names live in _items. FindName throws KeyNotFoundException for an unknown name, and
		/// RegisterName throws ArgumentException for a duplicate.
		/// </summary>
		object INameScope.FindName(string name)
		{
			return _items[name];
		}

		void INameScope.RegisterName(string name, object scopedElement)
		{
			_items.Add(name, scopedElement);
		}

		void INameScope.UnregisterName(string name)
		{
			_items.Remove(name);
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Parses with the current culture, and text that doesn't parse is ignored. A new thickness
		/// resizes the head through its binding, so the points are refreshed to match.
		/// </summary>
		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			string stringValue = ((TextBox) sender).Text;
			double typedValue;

			if (!double.TryParse(stringValue, out typedValue))
				return;

			MainPath.StrokeThickness = typedValue;
			RefreshPoints();
		}

		private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The callback takes the head off the canvas with the arrow. On undo the head is left to
			// OnVisualParentChanged, which puts it back after the arrow.
			OnDelete(sender, new DeleteBinderEventArgs(this,
								canvas => canvas.Children.Remove(_head)));
		}

		/// <summary>
		/// A cancelled dialog changes nothing and raises no events. On OK, the colour change is
		/// wrapped in MenuOpened and MenuClosed, so handlers see the state before and after it.
		/// </summary>
		private void ColorRectangle_MouseLeftButtonUp(object sender, RoutedEventArgs routedEventArgs)
		{
			ColorPickerDialog dialog = new ColorPickerDialog { StartingColor = ((SolidColorBrush) MainPath.Stroke).Color };
			bool? dialogResult = dialog.ShowDialog();

			if (!dialogResult.HasValue || !dialogResult.Value)
				return;

			OnMenuOpened(sender, new MenuChangesEventArgs(this));
			MainPath.Stroke = new SolidColorBrush(dialog.SelectedColor);
			OnMenuClosed(sender, new MenuChangesEventArgs(this));
		}

		#endregion

		#region IPrintable Members

		public bool IsBeingPrinted
		{
			get { return (bool) GetValue(IsBeingPrintedProperty); }
			set { SetValue(IsBeingPrintedProperty, value); }
		}

		#endregion

		#region IXmlSerializable Members

		public XmlSchema GetSchema() { return null; }

		/// <summary>
		/// Commas become dots before parsing with the invariant culture, so "1,5" reads back as
		/// 1.5. The From and To elements are not read here, and a missing element throws
		/// NullReferenceException.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			XDocument doc = XDocument.Load(reader);
			XElement root = doc.Root;

			Color color = (Color) ParseXaml(root.Element("Color").Value, typeof(Color));
			double thickness = double.Parse(root.Element("Thickness").Value.Replace(",", "."), CultureInfo.InvariantCulture);
			DoubleCollection dashStyle = DoubleCollection.Parse(root.Element("DashStyle").Value.Replace(",", "."));
			double verticalOffset = double.Parse(root.Element("VerticalOffset").Value.Replace(",", "."), CultureInfo.InvariantCulture);

			Initialize(color, thickness, dashStyle, verticalOffset);
		}

		/// <summary>
		/// Walks the XAML before anything is built. Each object must be of expectedType or a
		/// NullExtension, and any directive other than the four listed throws. An element's text
		/// content arrives as the Initialization directive, which is why that directive is allowed.
		/// </summary>
		private static object ParseXaml(string xaml, Type expectedType)
		{
			System.Xaml.XamlSchemaContext schemaContext = XamlReader.GetWpfSchemaContext();
			using (XmlReader xmlReader = XmlReader.Create(new StringReader(xaml)))
			using (System.Xaml.XamlXmlReader xamlReader = new System.Xaml.XamlXmlReader(xmlReader, schemaContext))
			{
				while (xamlReader.Read())
				{
					if (xamlReader.NodeType == System.Xaml.XamlNodeType.StartObject)
					{
						Type type = xamlReader.Type.UnderlyingType;
						if (type == null || !(expectedType.IsAssignableFrom(type) || type == typeof(NullExtension)))
							throw new XamlParseException("Unexpected object type in XAML content.");
					}
					else if (xamlReader.NodeType == System.Xaml.XamlNodeType.StartMember && xamlReader.Member.IsDirective
					         && xamlReader.Member != System.Xaml.XamlLanguage.Items
					         && xamlReader.Member != System.Xaml.XamlLanguage.Initialization
					         && xamlReader.Member != System.Xaml.XamlLanguage.PositionalParameters
					         && xamlReader.Member != System.Xaml.XamlLanguage.Space)
					{
						throw new XamlParseException("Unexpected directive in XAML content.");
					}
				}
			}

			return XamlReader.Parse(xaml);
		}

		/// <summary>
		/// Throws unless Stroke is a SolidColorBrush and From and To are set. Numbers use the
		/// current culture, which ReadXml's comma-to-dot step accepts, and a null dash array is
		/// written as "".
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteElementString("Color", XamlWriter.Save(((SolidColorBrush) MainPath.Stroke).Color));
			writer.WriteElementString("Thickness", MainPath.StrokeThickness.ToString());
			writer.WriteElementString("DashStyle", MainPath.StrokeDashArray == null ? "" : MainPath.StrokeDashArray.ToString());
			writer.WriteElementString("VerticalOffset", VerticalOffset.ToString());
			writer.WriteElementString("From", From.Guid.ToString());
			writer.WriteElementString("To", To.Guid.ToString());
		}

		#endregion

		#region Validators

		private bool ValidateDouble(string arg)
		{
			return ValidatableTextBox.ValidateDouble(arg);
		}

		private bool ValidateDoubleCollection(string arg)
		{
			return ValidatableTextBox.ValidateDoubleCollection(arg);
		}

		/// <summary>
		/// Checks the format, then parses with commas read as dots and requires the value to lie
		/// within the configured bounds, both inclusive. With bounds of 1 and 10, "2,5" becomes 2.5
		/// and passes.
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

		private bool ParseDouble(string arg)
		{
			return ValidatableTextBox.ParseDouble(arg);
		}

		#endregion

		/// <summary>
		/// Setting the offset refreshes the layout before MenuClosed is raised, so the new offset
		/// counts as part of the edit.
		/// </summary>
		private void Menu_Closed(object sender, RoutedEventArgs e)
		{
			VerticalOffset = double.Parse(VerticalOffsetBox.Value.Replace(",", "."), CultureInfo.InvariantCulture);
			OnMenuClosed(sender, new MenuChangesEventArgs(this));
		}

		private void Menu_Opened(object sender, RoutedEventArgs e)
		{
			VerticalOffsetBox.Text = VerticalOffset.ToString();
			OnMenuOpened(sender, new MenuChangesEventArgs(this));
		}

		#region IMenuChangeableObject Members

		/// <summary>
		/// Dashes and Brush are stored as references, so they count as changed only when a
		/// different object is assigned.
		/// </summary>
		public Dictionary<string, object> MakeSnapshot()
		{
			return new Dictionary<string, object>
			       	{
			       		{"Thickness", MainPath.StrokeThickness},
			       		{"Dashes", MainPath.StrokeDashArray},
			       		{"VerticalOffset", VerticalOffset},
						{"Brush", MainPath.Stroke},
			       	};
		}

		/// <summary>
		/// Applies only the keys that are present and differ. The offset goes through its property,
		/// so the layout refreshes.
		/// </summary>
		public void RestoreSnapshop(Dictionary<string, object> snapshot)
		{
			// The head's size follows the thickness, so the points are refreshed with it.
			if (snapshot.ContainsKey("Thickness") && MainPath.StrokeThickness != (double) snapshot["Thickness"])
			{
				MainPath.StrokeThickness = (double) snapshot["Thickness"];
				RefreshPoints();
			}

			if (snapshot.ContainsKey("Dashes") && MainPath.StrokeDashArray != (DoubleCollection) snapshot["Dashes"])
				MainPath.StrokeDashArray = (DoubleCollection) snapshot["Dashes"];

			if (snapshot.ContainsKey("VerticalOffset") && VerticalOffset != (double) snapshot["VerticalOffset"])
				VerticalOffset = (double) snapshot["VerticalOffset"];

			if (snapshot.ContainsKey("Brush") && MainPath.Stroke != (Brush) snapshot["Brush"])
				MainPath.Stroke = (Brush) snapshot["Brush"];
		}

		/// <summary>
		/// Returns true at the first stored value that differs. Missing keys are skipped, so an
		/// empty snapshot yields false.
		/// </summary>
		public bool DetectChanges(Dictionary<string, object> snapshot)
		{
			if (snapshot.ContainsKey("Thickness") && MainPath.StrokeThickness != (double) snapshot["Thickness"])
				return true;

			if (snapshot.ContainsKey("Dashes") && MainPath.StrokeDashArray != (DoubleCollection) snapshot["Dashes"])
				return true;

			if (snapshot.ContainsKey("VerticalOffset") && VerticalOffset != (double) snapshot["VerticalOffset"])
				return true;

			if (snapshot.ContainsKey("Brush") && MainPath.Stroke != (Brush) snapshot["Brush"])
				return true;

			return false;
		}

		public event Action<object, MenuChangesEventArgs> MenuOpened;

		protected virtual void OnMenuOpened(object sender, MenuChangesEventArgs e)
		{
			Action<object, MenuChangesEventArgs> evt = MenuOpened;
			if (evt != null)
				evt(sender, e);
		}

		public event Action<object, MenuChangesEventArgs> MenuClosed;

		protected virtual void OnMenuClosed(object sender, MenuChangesEventArgs e)
		{
			Action<object, MenuChangesEventArgs> evt = MenuClosed;
			if (evt != null)
				evt(sender, e);
		}
		#endregion
	}
}
