/*
 * A font dialog window whose dependency properties hold the chosen family, typeface parts, size,
 * decorations and a colour, and whose lists and check boxes write into them. Picking a family
 * rebuilds the typeface list through that property's change callback, and picking a typeface
 * copies its style, weight and stretch back into three properties. When the window loads, it lines
 * up the typeface list and the decoration boxes with whatever the caller set after construction.
 * SelectedFont bundles the current values into a Font each time it is read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FontDialogSample;

namespace Microsoft.Samples.CustomControls
{
    /// <summary>
    /// A font dialog: family, typeface (style, weight, stretch), size and text decorations, with a
    /// preview. The colour it is given is kept.
    /// </summary>
    public partial class FontChooser : Window
    {
        /// <summary>
        /// The system's font families, listed once and shared by every dialog.
        /// </summary>
        private static readonly List<FontFamily> Families = Fonts.SystemFontFamilies.OrderBy(x => x.Source).ToList();

        /// <summary>
        /// Preset sizes for SizeList; the size property accepts any value above zero, so a typed
        /// size such as 13 or 100 is kept even though it is not listed.
        /// </summary>
        private static readonly double[] Sizes = { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };

        /// <summary>
        /// Defaults to a black brush; nothing here edits it, so whatever brush the caller sets goes
        /// unchanged into SelectedFont.
        /// </summary>
        public static readonly DependencyProperty SelectedFontColorProperty = DependencyProperty.Register(
            "SelectedFontColor", typeof(Brush), typeof(FontChooser), new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Each new family rebuilds the typeface list so it lists only that family's faces;
        /// RefreshTypefaces returns early if this fires before InitializeComponent has created the
        /// list.
        /// </summary>
        public static readonly DependencyProperty SelectedFontFamilyProperty = DependencyProperty.Register(
            "SelectedFontFamily", typeof(FontFamily), typeof(FontChooser),
            new PropertyMetadata(SystemFonts.MessageFontFamily, (d, e) => ((FontChooser)d).RefreshTypefaces()));

        /// <summary>
        /// A size that is not above zero is refused, so the size box shows a binding error and the
        /// last good size stays.
        /// </summary>
        public static readonly DependencyProperty SelectedFontSizeProperty = DependencyProperty.Register(
            "SelectedFontSize", typeof(double), typeof(FontChooser), new PropertyMetadata(12.0), x => (double)x > 0);

        public static readonly DependencyProperty SelectedFontStretchProperty = DependencyProperty.Register(
            "SelectedFontStretch", typeof(FontStretch), typeof(FontChooser), new PropertyMetadata(FontStretches.Normal));

        public static readonly DependencyProperty SelectedFontStyleProperty = DependencyProperty.Register(
            "SelectedFontStyle", typeof(FontStyle), typeof(FontChooser), new PropertyMetadata(FontStyles.Normal));

        public static readonly DependencyProperty SelectedFontWeightProperty = DependencyProperty.Register(
            "SelectedFontWeight", typeof(FontWeight), typeof(FontChooser), new PropertyMetadata(FontWeights.Normal));

        /// <summary>
        /// Registered without a default, so it is null until the constructor assigns a collection.
        /// </summary>
        public static readonly DependencyProperty SelectedTextDecorationsProperty = DependencyProperty.Register(
            "SelectedTextDecorations", typeof(TextDecorationCollection), typeof(FontChooser));

        public FontChooser()
        {
            InitializeComponent();
            SelectedTextDecorations = new TextDecorationCollection();
            FamilyList.ItemsSource = Families;
            FamilyList.DisplayMemberPath = "Source";
            SizeList.ItemsSource = Sizes;
            // Runs after InitializeComponent, when TypefaceList exists, to fill it for the default
            // message font family.
            RefreshTypefaces();
        }

        public Brush SelectedFontColor
        {
            get { return (Brush)GetValue(SelectedFontColorProperty); }
            set { SetValue(SelectedFontColorProperty, value); }
        }

        public FontFamily SelectedFontFamily
        {
            get { return (FontFamily)GetValue(SelectedFontFamilyProperty); }
            set { SetValue(SelectedFontFamilyProperty, value); }
        }

        public double SelectedFontSize
        {
            get { return (double)GetValue(SelectedFontSizeProperty); }
            set { SetValue(SelectedFontSizeProperty, value); }
        }

        public FontStretch SelectedFontStretch
        {
            get { return (FontStretch)GetValue(SelectedFontStretchProperty); }
            set { SetValue(SelectedFontStretchProperty, value); }
        }

        public FontStyle SelectedFontStyle
        {
            get { return (FontStyle)GetValue(SelectedFontStyleProperty); }
            set { SetValue(SelectedFontStyleProperty, value); }
        }

        public FontWeight SelectedFontWeight
        {
            get { return (FontWeight)GetValue(SelectedFontWeightProperty); }
            set { SetValue(SelectedFontWeightProperty, value); }
        }

        public TextDecorationCollection SelectedTextDecorations
        {
            get { return (TextDecorationCollection)GetValue(SelectedTextDecorationsProperty); }
            set { SetValue(SelectedTextDecorationsProperty, value); }
        }

        public Font SelectedFont
        {
            get
            {
                // A new Font is built on every read from the seven current property values.
                return new Font(SelectedFontColor, SelectedFontFamily, SelectedFontSize, SelectedFontStretch,
                    SelectedFontStyle, SelectedFontWeight, SelectedTextDecorations);
            }
        }

        /// <summary>
        /// Lists the typefaces of the chosen family and selects the one of the current style,
        /// weight and stretch.
        /// </summary>
        private void RefreshTypefaces()
        {
            if (TypefaceList == null)
                return;

            // A null family yields an empty list rather than an error.
            var typefaces = SelectedFontFamily == null ? new List<FamilyTypeface>() : SelectedFontFamily.FamilyTypefaces.ToList();
            TypefaceList.ItemsSource = typefaces;
            // Only an exact match on style, weight and stretch is selected; for a family whose
            // faces are all Bold while the weight is Normal, nothing is selected and the three
            // properties keep their values.
            TypefaceList.SelectedItem = typefaces.FirstOrDefault(x => x.Style == SelectedFontStyle
                && x.Weight == SelectedFontWeight && x.Stretch == SelectedFontStretch);
        }

        private void TypefaceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var typeface = TypefaceList.SelectedItem as FamilyTypeface;
            // Replacing ItemsSource clears the selection and can raise this with no item;
            // returning here keeps style, weight and stretch from being lost.
            if (typeface == null)
                return;

            SelectedFontStyle = typeface.Style;
            SelectedFontWeight = typeface.Weight;
            SelectedFontStretch = typeface.Stretch;
        }

        /// <summary>
        /// Callers fill the decorations after the dialog is made, so the boxes are set when it is
        /// shown, together with the typeface that callers may have set after the family.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshTypefaces();
            // Brings the current family into view in the long family list.
            FamilyList.ScrollIntoView(SelectedFontFamily);
            // Read before any box is set, since each set box rebuilds the decorations.
            var present = DecorationBoxes()
                .Where(box => SelectedTextDecorations.Any(x => x.Location == box.Value[0].Location))
                .Select(box => box.Key).ToList();
            foreach (var box in DecorationBoxes().Keys)
            {
                // Example: with Underline and Baseline present, those two boxes are ticked and the
                // others cleared; as each box changes, the decorations are rebuilt from the boxes
                // and end as those two.
                box.IsChecked = present.Contains(box);
            }
        }

        private void Decoration_Changed(object sender, RoutedEventArgs e)
        {
            // A new collection replaces the property instead of editing the old one, so a
            // collection the caller passed in is left as it was.
            var decorations = new TextDecorationCollection();
            foreach (var box in DecorationBoxes().Where(x => x.Key.IsChecked == true))
            {
                // Adds every decoration of the library's standard collection for that box, so a
                // caller's own pen for an underline, say, is dropped once any box changes.
                decorations.Add(box.Value);
            }
            SelectedTextDecorations = decorations;
        }

        private Dictionary<CheckBox, TextDecorationCollection> DecorationBoxes()
        {
            // Builds a fresh map each call, pairing each box with the library's one-decoration
            // collection; Window_Loaded matches boxes to decorations by that decoration's
            // Location.
            return new Dictionary<CheckBox, TextDecorationCollection>
            {
                { UnderlineBox, TextDecorations.Underline },
                { StrikethroughBox, TextDecorations.Strikethrough },
                { OverLineBox, TextDecorations.OverLine },
                { BaselineBox, TextDecorations.Baseline }
            };
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true; closing any
            // other way returns false.
            DialogResult = true;
        }
    }
}
