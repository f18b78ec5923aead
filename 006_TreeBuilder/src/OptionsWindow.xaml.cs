/*
 * Shows the options dialog. The constructor copies values from the application, node, frame,
 * index, line, arrow, triangle and image settings objects into the tab controls, and ApplySettings
 * reads the controls back, parses them and saves each settings object. Fonts are not edited in
 * place: each of the three FontChooser fields holds the current selection, and a button opens a
 * fresh chooser seeded from it. On OK the field is replaced and its sample paragraph is redrawn.
 * Numbers may use a comma or a dot as decimal mark, because commas become dots before parsing with
 * the invariant culture.
 */
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Drarenor.Controls;
using Drarenor.Utils;
using Microsoft.Samples.CustomControls;
using Microsoft.Win32;
using TreeBuilder.Settings;

namespace TreeBuilder
{
	/// <summary>
	/// Interaction logic for OptionsWindow.xaml
	/// </summary>
	public partial class OptionsWindow : Window
	{
		/// <summary>
		/// Each of these three choosers holds the font most recently chosen for its target. They
		/// are created in the constructor, replaced with new instances when the user confirms a
		/// font dialog, and read by the Apply methods.
		/// </summary>
		public FontChooser NodeFontDlg;
		public FontChooser UpperIndexFontDlg;
		public FontChooser LowerIndexFontDlg;

		/// <summary>
		/// Loads every tab from the stored settings. Stored colors are Color values and are wrapped
		/// in SolidColorBrush, because the Apply methods cast the rectangle fills and chooser
		/// colors back to SolidColorBrush to read them.
		/// </summary>
		public OptionsWindow()
		{
			InitializeComponent();

			InitializeGeneralTab(ApplicationSettings.Default.CheckUpdates);

			// A null stored font family falls back to the window's own FontFamily, so the chooser
			// always starts with a family.
			InitializeFontDlg(ref NodeFontDlg, NodeFontSample,
				new SolidColorBrush(NodeSettings.Default.FontColor),
				NodeSettings.Default.FontFamily ?? this.FontFamily, NodeSettings.Default.FontSize,
				NodeSettings.Default.FontStretch, NodeSettings.Default.FontStyle, NodeSettings.Default.FontWeight,
				NodeSettings.Default.TextDecorations);

			// The frame setting already stores a Brush, so it is passed as it is rather than
			// wrapped.
			InitializeFrameTab
				(FrameSettings.Default.Brush, FrameSettings.Default.Thickness, FrameSettings.Default.DashStyle);

			InitializeFontDlg(ref UpperIndexFontDlg, UpperIndexSample,
				new SolidColorBrush(IndexSettings.Default.UpperFontColor),
				IndexSettings.Default.UpperFontFamily ?? this.FontFamily, IndexSettings.Default.UpperFontSize,
				IndexSettings.Default.UpperFontStretch, IndexSettings.Default.UpperFontStyle,
				IndexSettings.Default.UpperFontWeight, IndexSettings.Default.UpperTextDecorations);

			InitializeFontDlg(ref LowerIndexFontDlg, LowerIndexSample,
				new SolidColorBrush(IndexSettings.Default.LowerFontColor),
				IndexSettings.Default.LowerFontFamily ?? this.FontFamily, IndexSettings.Default.LowerFontSize,
				IndexSettings.Default.LowerFontStretch, IndexSettings.Default.LowerFontStyle,
				IndexSettings.Default.LowerFontWeight, IndexSettings.Default.LowerTextDecorations);

			InitializeLineTab(new SolidColorBrush(LineSettings.Default.Stroke),
				LineSettings.Default.DashStyle, LineSettings.Default.Thickness);

			InitializeArrowTab(new SolidColorBrush(Settings.ArrowSettings.Default.Stroke),
				Settings.ArrowSettings.Default.DashStyle, Settings.ArrowSettings.Default.Thickness,
				Settings.ArrowSettings.Default.VerticalOffset);

			InitializeTrianglesTab(new SolidColorBrush(TriangleSettings.Default.Stroke),
				TriangleSettings.Default.DashStyle, TriangleSettings.Default.Thickness);

			InitializeImageTab(ImageSettings.Default.FrameThickness, ImageSettings.Default.DpiX,
				ImageSettings.Default.DpiY);
		}

		private void InitializeGeneralTab(bool checkUpdates)
		{
			CheckUpdatesCheckBox.IsChecked = checkUpdates;
		}

		private void InitializeFrameTab(Brush brush, double thickness, DoubleCollection dashStyle)
		{
			FrameColorRectangle.Fill = brush;
			FrameThicknessBox.Text = thickness.ToString();
			// A null dash style shows as an empty box; otherwise DoubleCollection.ToString writes
			// the values out for editing.
			FrameDashesBox.Text = dashStyle == null ? "" : dashStyle.ToString();
		}

		/// <summary>
		/// Each side of the frame thickness gets its own box; ApplyImageSettings rebuilds the
		/// Thickness from them in left, top, right, bottom order.
		/// </summary>
		private void InitializeImageTab(Thickness frameThickness, double dpiX, double dpiY)
		{
			FrameMarginLeftBox.Text = frameThickness.Left.ToString();
			FrameMarginTopBox.Text = frameThickness.Top.ToString();
			FrameMarginRightBox.Text = frameThickness.Right.ToString();
			FrameMarginBottomBox.Text = frameThickness.Bottom.ToString();
			ImageDpiXBox.Text = dpiX.ToString();
			ImageDpiYBox.Text = dpiY.ToString();
		}

		private void InitializeLineTab(Brush brush, DoubleCollection dashes, double thickness)
		{
			LineColorRectangle.Fill = brush;
			LineDashesBox.Text = dashes == null ? "" : dashes.ToString();
			LineThicknessBox.Text = thickness.ToString();
		}

		private void InitializeArrowTab(Brush brush, DoubleCollection dashes, double thickness, double verticalOffset)
		{
			ArrowColorRectangle.Fill = brush;
			ArrowDashesBox.Text = dashes == null ? "" : dashes.ToString();
			ArrowThicknessBox.Text = thickness.ToString();
			ArrowVerticalOffsetBox.Text = verticalOffset.ToString();
		}

		private void InitializeTrianglesTab(Brush brush, DoubleCollection dashes, double thickness)
		{
			TriangleColorRectangle.Fill = brush;
			TriangleDashesBox.Text = dashes == null ? "" : dashes.ToString();
			TriangleThicknessBox.Text = thickness.ToString();
		}

		/// <summary>
		/// Builds a new chooser into the caller's field through ref, fills it with the given font
		/// values, then copies that font onto the sample paragraph. The second ApplyFont must
		/// follow the first, since it reads from the chooser.
		/// </summary>
		private void InitializeFontDlg(ref FontChooser dlg, Paragraph sample, Brush fontColor, FontFamily fontFamily,
			double fontSize, FontStretch fontStretch, FontStyle fontStyle, FontWeight fontWeight,
			TextDecorationCollection textDecorations)
		{
			dlg = new FontChooser();

			FontDialogSample.Font.ApplyFont(
				dlg, fontColor, fontFamily, fontSize, fontStretch, fontStyle, fontWeight, textDecorations);

			FontDialogSample.Font.ApplyFont(dlg, sample);
		}

		private bool ValidateDouble(string arg)
		{
			return ValidatableTextBox.ValidateDouble(arg);
		}

		/// <summary>
		/// Accepts text that ValidatableTextBox.ValidateDouble accepts and that parses, after
		/// commas become dots, to a value within the inclusive MinFrameThickness to
		/// MaxFrameThickness range; for example "2,5" is read as 2.5.
		/// </summary>
		private bool ValidateMarginSide(string arg)
		{
			if (!ValidatableTextBox.ValidateDouble(arg))
				return false;

			double value;
			if (!Double.TryParse(arg.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture,
				out value))
				return false;

			return value <= ApplicationSettings.Default.MaxFrameThickness &&
				value >= ApplicationSettings.Default.MinFrameThickness;
		}

		private bool ValidateDoubleCollection(string arg)
		{
			return ValidatableTextBox.ValidateDoubleCollection(arg);
		}

		/// <summary>
		/// Opens a color picker seeded with the clicked shape's current color and, on OK, gives the
		/// shape a new solid brush. The sender must be a Shape, and its Fill must be a
		/// SolidColorBrush for the starting color to be read.
		/// </summary>
		private void Rectangle_ChangeColor(object sender, MouseButtonEventArgs e)
		{
			Shape shape = sender as Shape;

			if (shape == null)
				throw new InvalidOperationException(
					"Cannot perform this action on non-shape control.");

			Microsoft.Samples.CustomControls.ColorPickerDialog dlg = new Microsoft.Samples.CustomControls.ColorPickerDialog();

			dlg.StartingColor = (shape.Fill as SolidColorBrush).Color;

			// ShowDialog returns a nullable bool; false, from cancelling, leaves the fill
			// unchanged.
			if (!dlg.ShowDialog().Value) return;

			shape.Fill = new SolidColorBrush(dlg.SelectedColor);
		}

		/// <summary>
		/// Shows a new chooser preloaded from NodeFontDlg so the user starts from the current font.
		/// On OK the field is rebuilt from the dialog's selection; on cancel it stays as it was.
		/// </summary>
		private void NodeFontButton_Click(object sender, RoutedEventArgs e)
		{
			FontChooser dlg = new FontChooser();

			dlg.Owner = this;

			FontDialogSample.Font.ApplyFont(NodeFontDlg, dlg);

			if (!dlg.ShowDialog().Value) return;

			InitializeFontDlg(ref NodeFontDlg , NodeFontSample, dlg.SelectedFontColor, dlg.SelectedFontFamily,
				dlg.SelectedFontSize, dlg.SelectedFontStretch, dlg.SelectedFontStyle,
				dlg.SelectedFontWeight, dlg.SelectedTextDecorations);
		}

		/// <summary>
		/// Applies option settings
		/// </summary>
		public void ApplySettings()
		{
			// Each Apply method writes and saves its own settings object in this order, so if a
			// later one throws on bad text, the earlier ones are already saved.
			ApplyGeneralSettings();
			ApplyImageSettings();
			ApplyNodeSettings();
			ApplyFrameSettings();
			ApplyLineSettings();
			ApplyArrowSettings();
			ApplyTriangleSettings();
			ApplyIndexSettings();
		}

		private void ApplyGeneralSettings()
		{
			// IsChecked is a nullable bool, and .Value needs the checkbox to be checked or
			// unchecked rather than indeterminate.
			ApplicationSettings.Default.CheckUpdates = CheckUpdatesCheckBox.IsChecked.Value;
			ApplicationSettings.Default.Save();
		}

		private void ApplyFrameSettings()
		{
			FrameSettings.Default.Brush = (SolidColorBrush)FrameColorRectangle.Fill;

			// An empty thickness box keeps the previously stored thickness.
			if (FrameThicknessBox.Text.Length > 0)
				FrameSettings.Default.Thickness = Double.
					Parse(FrameThicknessBox.Text.Replace(",", "."), CultureInfo.InvariantCulture);

			// Commas become dots before DoubleCollection.Parse, so dash values must be separated
			// by spaces: "4 2" gives two entries, while "4,2" becomes the single value 4.2.
			FrameSettings.Default.DashStyle = DoubleCollection.Parse(FrameDashesBox.Text.Replace(",", "."));
			FrameSettings.Default.Save();
		}

		/// <summary>
		/// Copies the upper and lower index choosers into IndexSettings and saves once at the end.
		/// The color casts need each chooser's SelectedFontColor to be a SolidColorBrush.
		/// </summary>
		private void ApplyIndexSettings()
		{
			//Upper

			IndexSettings.Default.UpperFontColor =
				((SolidColorBrush)UpperIndexFontDlg.SelectedFontColor).Color;

			IndexSettings.Default.UpperFontFamily = UpperIndexFontDlg.SelectedFontFamily;

			IndexSettings.Default.UpperFontSize = UpperIndexFontDlg.SelectedFontSize;

			IndexSettings.Default.UpperFontStretch = UpperIndexFontDlg.SelectedFontStretch;

			IndexSettings.Default.UpperFontStyle = UpperIndexFontDlg.SelectedFontStyle;

			IndexSettings.Default.UpperFontWeight = UpperIndexFontDlg.SelectedFontWeight;

			// The text decorations are cloned so the saved setting does not share its collection
			// with the chooser.
			IndexSettings.Default.UpperTextDecorations = UpperIndexFontDlg.SelectedTextDecorations.Clone();

			//Lower

			IndexSettings.Default.LowerFontColor =
				((SolidColorBrush)LowerIndexFontDlg.SelectedFontColor).Color;

			IndexSettings.Default.LowerFontFamily = LowerIndexFontDlg.SelectedFontFamily;

			IndexSettings.Default.LowerFontSize = LowerIndexFontDlg.SelectedFontSize;

			IndexSettings.Default.LowerFontStretch = LowerIndexFontDlg.SelectedFontStretch;

			IndexSettings.Default.LowerFontStyle = LowerIndexFontDlg.SelectedFontStyle;

			IndexSettings.Default.LowerFontWeight = LowerIndexFontDlg.SelectedFontWeight;

			IndexSettings.Default.LowerTextDecorations = LowerIndexFontDlg.SelectedTextDecorations.Clone();

			IndexSettings.Default.Save();
		}

		private void ApplyTriangleSettings()
		{
			if (TriangleThicknessBox.Text.Length > 0)
				TriangleSettings.Default.Thickness = Double.
					Parse(TriangleThicknessBox.Text.Replace(",", "."), CultureInfo.InvariantCulture);

			// Same comma-to-dot handling as the frame dashes: dash values must be separated by
			// spaces.
			TriangleSettings.Default.DashStyle = DoubleCollection.Parse(TriangleDashesBox.Text.Replace(",", "."));

			TriangleSettings.Default.Stroke = ((SolidColorBrush)TriangleColorRectangle.Fill).Color;

			TriangleSettings.Default.Save();
		}

		private void ApplyArrowSettings()
		{
			if (ArrowThicknessBox.Text.Length > 0)
				Settings.ArrowSettings.Default.Thickness = Double.
					Parse(ArrowThicknessBox.Text.Replace(",", "."), CultureInfo.InvariantCulture);

			Settings.ArrowSettings.Default.DashStyle = DoubleCollection.Parse(ArrowDashesBox.Text.Replace(",", "."));

			Settings.ArrowSettings.Default.Stroke = ((SolidColorBrush)ArrowColorRectangle.Fill).Color;

			// As with thickness, an empty offset box keeps the stored vertical offset.
			if (ArrowVerticalOffsetBox.Text.Length > 0)
				Settings.ArrowSettings.Default.VerticalOffset = Double.
					Parse(ArrowVerticalOffsetBox.Text.Replace(",", "."), CultureInfo.InvariantCulture);

			Settings.ArrowSettings.Default.Save();
		}

		private void ApplyLineSettings()
		{
			if (LineThicknessBox.Text.Length > 0)
				LineSettings.Default.Thickness = Double.
					Parse(LineThicknessBox.Text.Replace(",", "."), CultureInfo.InvariantCulture);

			LineSettings.Default.DashStyle = DoubleCollection.Parse(LineDashesBox.Text.Replace(",", "."));

			LineSettings.Default.Stroke = ((SolidColorBrush)LineColorRectangle.Fill).Color;

			LineSettings.Default.Save();
		}

		private void ApplyNodeSettings()
		{
			NodeSettings.Default.FontColor = ((SolidColorBrush)NodeFontDlg.SelectedFontColor).Color;
			NodeSettings.Default.FontFamily = NodeFontDlg.SelectedFontFamily;
			NodeSettings.Default.FontSize = NodeFontDlg.SelectedFontSize;
			NodeSettings.Default.FontStretch = NodeFontDlg.SelectedFontStretch;
			NodeSettings.Default.FontStyle = NodeFontDlg.SelectedFontStyle;
			NodeSettings.Default.FontWeight = NodeFontDlg.SelectedFontWeight;
			// Cloned for the same reason as the index decorations, keeping the setting apart from
			// the chooser's collection.
			NodeSettings.Default.TextDecorations = NodeFontDlg.SelectedTextDecorations.Clone();
			NodeSettings.Default.Save();
		}

		private void ApplyImageSettings()
		{
			// Unlike the other tabs, these boxes have no empty check, so each Value must parse as
			// a number or Double.Parse throws and the image settings are not saved.
			var left = Double.Parse(FrameMarginLeftBox.Value.Replace(",", "."), CultureInfo.InvariantCulture);
			var top = Double.Parse(FrameMarginTopBox.Value.Replace(",", "."), CultureInfo.InvariantCulture);
			var right = Double.Parse(FrameMarginRightBox.Value.Replace(",", "."), CultureInfo.InvariantCulture);
			var bottom = Double.Parse(FrameMarginBottomBox.Value.Replace(",", "."), CultureInfo.InvariantCulture);

			ImageSettings.Default.FrameThickness = new Thickness(left, top, right, bottom);

			var dpiX = Double.Parse(ImageDpiXBox.Value.Replace(",", "."), CultureInfo.InvariantCulture);
			var dpiY = Double.Parse(ImageDpiYBox.Value.Replace(",", "."), CultureInfo.InvariantCulture);

			ImageSettings.Default.DpiX = dpiX;
			ImageSettings.Default.DpiY = dpiY;

			ImageSettings.Default.Save();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// OK only sets DialogResult and closes; the settings are written by ApplySettings,
			// which the Apply button calls directly.
			DialogResult = true;

			Close();
		}

		private void ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			ApplySettings();
		}

		/// <summary>
		/// Same two-step check as ValidateMarginSide, against the inclusive MinVerticalOffset to
		/// MaxVerticalOffset range.
		/// </summary>
		private bool ValidateVerticalOffset(string arg)
		{
			if (!ValidatableTextBox.ValidateDouble(arg))
				return false;

			double value;
			if (!Double.TryParse(arg.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture,
				out value))
				return false;

			return value <= ApplicationSettings.Default.MaxVerticalOffset &&
				value >= ApplicationSettings.Default.MinVerticalOffset;
		}

		private void UpperIndexFontButton_Click(object sender, RoutedEventArgs e)
		{
			FontChooser dlg = new FontChooser();

			dlg.Owner = this;

			FontDialogSample.Font.ApplyFont(UpperIndexFontDlg, dlg);

			if (!dlg.ShowDialog().Value) return;

			InitializeFontDlg(ref UpperIndexFontDlg, UpperIndexSample, dlg.SelectedFontColor, dlg.SelectedFontFamily,
				dlg.SelectedFontSize, dlg.SelectedFontStretch, dlg.SelectedFontStyle,
				dlg.SelectedFontWeight, dlg.SelectedTextDecorations);
		}

		private void LowerIndexFontButton_Click(object sender, RoutedEventArgs e)
		{
			FontChooser dlg = new FontChooser();

			dlg.Owner = this;

			FontDialogSample.Font.ApplyFont(LowerIndexFontDlg, dlg);

			if (!dlg.ShowDialog().Value) return;

			InitializeFontDlg(ref LowerIndexFontDlg, LowerIndexSample, dlg.SelectedFontColor, dlg.SelectedFontFamily,
				dlg.SelectedFontSize, dlg.SelectedFontStretch, dlg.SelectedFontStyle,
				dlg.SelectedFontWeight, dlg.SelectedTextDecorations);
		}

		/// <summary>
		/// Accepts values within MinDpi to MaxDpi inclusive, after the same double check and
		/// comma-to-dot parse.
		/// </summary>
		private bool ValidateDpi(string arg)
		{
			if (!ValidatableTextBox.ValidateDouble(arg))
				return false;

			double value;
			if (!Double.TryParse(arg.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture,
				out value))
				return false;

			return value >= ApplicationSettings.Default.MinDpi && value <= ApplicationSettings.Default.MaxDpi;
		}

		/// <summary>
		/// Same check, against the inclusive MinBinderThickness to MaxBinderThickness range.
		/// </summary>
		private bool ValidateThickness(string arg)
		{
			if (!ValidatableTextBox.ValidateDouble(arg))
				return false;

			double value;
			if (!Double.TryParse(arg.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture,
				out value))
				return false;

			return value <= ApplicationSettings.Default.MaxBinderThickness &&
				value >= ApplicationSettings.Default.MinBinderThickness;
		}

		private bool ParseDoubleCollection(string arg)
		{
			return ValidatableTextBox.ParseDoubleCollection(arg);
		}
	}
}
