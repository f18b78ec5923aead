/*
 * Carries a text format as seven values (brush, family, size, stretch, style, weight, decorations)
 * and moves them between a FontChooser and any object exposing properties of the same names,
 * either by copying through dynamic calls or by data binding. For XML, each value except the size
 * is written as a XAML string, and reading checks every string against a fixed list of types
 * before XamlReader builds it. Equality and hashing compare the XAML text of families, brushes and
 * decorations, so separate instances with the same content count as equal.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Samples.CustomControls;
using System.Windows.Documents;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Markup;
using System.Windows.Data;
using System;
using System.Reflection;
using System.Linq;

namespace FontDialogSample
{
    public class Font : IXmlSerializable, IEquatable<Font>
    {

        /// <summary>
        /// XmlSerializer creates the instance through this constructor before calling ReadXml;
        /// until then the references are null and FontSize is 0.
        /// </summary>
        public Font()
        {
        }

        public Font(System.Windows.Media.Brush foreground, System.Windows.Media.FontFamily fontFamily, double fontSize, System.Windows.FontStretch fontStretch, System.Windows.FontStyle fontStyle, System.Windows.FontWeight fontWeight, System.Windows.TextDecorationCollection textDecorations)
        {
            Foreground = foreground;
            FontFamily = fontFamily;
            FontSize = fontSize;
            FontStretch = fontStretch;
            FontStyle = fontStyle;
            FontWeight = fontWeight;
            TextDecorations = textDecorations;
        }

        public System.Windows.TextDecorationCollection TextDecorations { get; set; }
        public System.Windows.Media.FontFamily FontFamily { get; set; }
        public System.Windows.Media.Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public System.Windows.FontStretch FontStretch { get; set; }
        public System.Windows.FontStyle FontStyle { get; set; }
        public System.Windows.FontWeight FontWeight { get; set; }

        public static void ApplyFont(FontChooser from, object to)
        {
            // Casting to dynamic defers overload choice to run time: a FontChooser passed as
            // object reaches the FontChooser overload, and anything else reaches the object
            // overload.
            ApplyFont((dynamic)to, from.SelectedFontColor, from.SelectedFontFamily, from.SelectedFontSize, from.SelectedFontStretch, from.SelectedFontStyle, from.SelectedFontWeight, from.SelectedTextDecorations);
        }

        public static void ApplyFont(FontChooser from, FontChooser to)
        {
            ApplyFont(to, from.SelectedFontColor, from.SelectedFontFamily, from.SelectedFontSize, from.SelectedFontStretch, from.SelectedFontStyle, from.SelectedFontWeight, from.SelectedTextDecorations);
        }

        public static void ApplyFont(object to, Brush selectedFontColor, FontFamily selectedFontFamily, double selectedFontSize, FontStretch selectedFontStretch, FontStyle selectedFontStyle, FontWeight selectedFontWeight, TextDecorationCollection selectedTextDecorations)
        {
            // Every property is set by name at run time, so the target needs all seven; a missing
            // one throws the binder's exception after the earlier assignments have already taken
            // effect.
            dynamic target = to;
            target.Foreground = selectedFontColor;
            target.FontFamily = selectedFontFamily;
            target.FontSize = selectedFontSize;
            target.FontStretch = selectedFontStretch;
            target.FontStyle = selectedFontStyle;
            target.FontWeight = selectedFontWeight;
            // The decorations are cloned before being cleared, so a frozen collection or one
            // shared with other elements is replaced rather than changed in place.
            target.TextDecorations = target.TextDecorations.Clone();
            target.TextDecorations.Clear();
            // A null selection leaves the target with an empty decoration collection rather than
            // null.
            if (selectedTextDecorations != null)
            {
                foreach (TextDecoration decoration in selectedTextDecorations)
                {
                    target.TextDecorations.Add(decoration);
                }
            }
        }

        public static void ApplyFont(object to, Font font)
        {
            // The dynamic cast sends a FontChooser target to the overload that sets its Selected
            // properties.
            ApplyFont((dynamic)to, font.Foreground, font.FontFamily, font.FontSize, font.FontStretch, font.FontStyle, font.FontWeight, font.TextDecorations);
        }

        public static Font ExtractFont(FontChooser from)
        {
            // Returns the chooser's own SelectedFont object, without building a new Font.
            Font font = from.SelectedFont;
            return font;
        }

        public static Font ExtractFont(TextBox from)
        {
            Font font = new Font
            {
                FontFamily = from.FontFamily,
                FontSize = from.FontSize,
                FontStretch = from.FontStretch,
                FontStyle = from.FontStyle,
                FontWeight = from.FontWeight,
                Foreground = from.Foreground,
                TextDecorations = from.TextDecorations
            };
            return font;
        }

        /// <summary>
        /// A dynamic parameter binds like object, so arguments typed as FontChooser or TextBox
        /// still pick their own overloads; this one serves any other object with the seven
        /// properties.
        /// </summary>
        public static Font ExtractFont(dynamic from)
        {
            Font font = new Font
            {
                FontFamily = from.FontFamily,
                FontSize = from.FontSize,
                FontStretch = from.FontStretch,
                FontStyle = from.FontStyle,
                FontWeight = from.FontWeight,
                Foreground = from.Foreground,
                TextDecorations = from.TextDecorations
            };
            return font;
        }

        public static void ApplyFont(FontChooser to, Brush selectedFontColor, FontFamily selectedFontFamily, double selectedFontSize, FontStretch selectedFontStretch, FontStyle selectedFontStyle, FontWeight selectedFontWeight, TextDecorationCollection selectedTextDecorations)
        {
            // Same clone-then-clear step as the object overload, here on the chooser's
            // SelectedTextDecorations.
            to.SelectedTextDecorations = to.SelectedTextDecorations.Clone();
            to.SelectedTextDecorations.Clear();
            if (selectedTextDecorations != null)
            {
                foreach (TextDecoration decoration in selectedTextDecorations)
                {
                    to.SelectedTextDecorations.Add(decoration);
                }
            }
            to.SelectedFontColor = selectedFontColor;
            to.SelectedFontFamily = selectedFontFamily;
            to.SelectedFontSize = selectedFontSize;
            to.SelectedFontStretch = selectedFontStretch;
            to.SelectedFontStyle = selectedFontStyle;
            to.SelectedFontWeight = selectedFontWeight;
        }

        /// <summary>
        /// Each font property of the text element gets a binding whose path names the matching
        /// Selected property of the chooser, with the chooser as the source.
        /// </summary>
        public static void Bind(TextElement fontHandler, FontChooser to)
        {
            BindProperty(fontHandler, TextElement.ForegroundProperty, to, "SelectedFontColor");
            BindProperty(fontHandler, TextElement.FontFamilyProperty, to, "SelectedFontFamily");
            BindProperty(fontHandler, TextElement.FontSizeProperty, to, "SelectedFontSize");
            BindProperty(fontHandler, TextElement.FontStretchProperty, to, "SelectedFontStretch");
            BindProperty(fontHandler, TextElement.FontStyleProperty, to, "SelectedFontStyle");
            BindProperty(fontHandler, TextElement.FontWeightProperty, to, "SelectedFontWeight");
            // TextElement declares no decorations property, so the static field is looked up by
            // name on the runtime type; when none is found, decorations stay unbound.
            FieldInfo decorationsField = fontHandler.GetType().GetField("TextDecorationsProperty");
            if (decorationsField != null)
            {
                // The field is static, so it is read with a null instance.
                DependencyProperty decorationsProperty = (DependencyProperty)decorationsField.GetValue(null);
                BindProperty(fontHandler, decorationsProperty, to, "SelectedTextDecorations");
            }
        }

        private static void BindProperty(object obj, DependencyProperty property, FontChooser source, string path)
        {
            Binding binding = new Binding(path);
            binding.Source = source;
            ((dynamic)obj).SetBinding(property, binding);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Loads the wrapper element the serializer is positioned on. Children are found by
            // name, so their order does not matter, but each must be present, or reading its Value
            // throws.
            XDocument document = XDocument.Load(reader);
            XElement root = document.Root;
            FontFamily = (FontFamily)ParseXaml(root.Element("FontFamily").Value);
            // The size is plain text, parsed with the current culture as WriteXml formatted it.
            FontSize = double.Parse(root.Element("FontSize").Value);
            FontStretch = (FontStretch)ParseXaml(root.Element("FontStretch").Value);
            FontStyle = (FontStyle)ParseXaml(root.Element("FontStyle").Value);
            FontWeight = (FontWeight)ParseXaml(root.Element("FontWeight").Value);
            TextDecorations = (TextDecorationCollection)ParseXaml(root.Element("TextDecorations").Value);
            Foreground = (Brush)ParseXaml(root.Element("Foreground").Value);
        }

        /// <summary>
        /// The types that the XAML of a font's values is built of: the values themselves, plain and
        /// gradient brushes, decorations with their pens, transforms and x:Null.
        /// </summary>
        private static readonly Type[] XamlTypes =
        {
            typeof(FontFamily), typeof(FontStretch), typeof(FontStyle), typeof(FontWeight),
            typeof(SolidColorBrush), typeof(GradientBrush), typeof(GradientStopCollection), typeof(GradientStop), typeof(Transform),
            typeof(TextDecorationCollection), typeof(TextDecoration), typeof(Pen), typeof(DashStyle), typeof(DoubleCollection),
            typeof(NullExtension)
        };

        /// <summary>
        /// True for the types that the XAML of a font's values is built of; any other object, an
        /// image source for one, is refused before it is built.
        /// </summary>
        public static bool IsFontXamlType(Type type)
        {
            // IsAssignableFrom also admits subclasses: LinearGradientBrush passes through
            // GradientBrush and any Transform subclass passes, while a null type, as an unresolved
            // element gives, returns false.
            return type != null && XamlTypes.Any(x => x.IsAssignableFrom(type));
        }

        /// <summary>
        /// Walks the XAML once before parsing it and throws XamlParseException on an object that
        /// IsFontXamlType refuses or on a directive other than content, so XamlReader.Parse builds
        /// nothing but a font's values.
        /// </summary>
        private static object ParseXaml(string xaml)
        {
            // XamlXmlReader with WPF's schema context resolves element names to the same types
            // XamlReader.Parse will use, but only reads nodes and builds nothing.
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(xaml)))
            using (System.Xaml.XamlXmlReader xamlReader = new System.Xaml.XamlXmlReader(xmlReader, XamlReader.GetWpfSchemaContext()))
            {
                while (xamlReader.Read())
                {
                    // For example, an x:Key or x:Name attribute is a directive outside the four
                    // allowed, and an ImageBrush element is an object outside the list; either one
                    // throws.
                    if ((xamlReader.NodeType == System.Xaml.XamlNodeType.StartObject && !IsFontXamlType(xamlReader.Type.UnderlyingType))
                        || (xamlReader.NodeType == System.Xaml.XamlNodeType.StartMember && xamlReader.Member.IsDirective
                            && xamlReader.Member != System.Xaml.XamlLanguage.Items
                            && xamlReader.Member != System.Xaml.XamlLanguage.Initialization
                            && xamlReader.Member != System.Xaml.XamlLanguage.PositionalParameters
                            && xamlReader.Member != System.Xaml.XamlLanguage.Space))
                    {
                        throw new XamlParseException("Unexpected content in a font's XAML.");
                    }
                }
            }

            // Only once the whole string has passed the walk is it parsed a second time, now
            // building the objects.
            return XamlReader.Parse(xaml);
        }

        public void WriteXml(XmlWriter writer)
        {
            // WriteElementString escapes the XAML as element text, so ReadXml's Value returns the
            // original string. No wrapper element is written, because the serializer supplies it.
            writer.WriteElementString("FontFamily", XamlWriter.Save(FontFamily));
            writer.WriteElementString("FontSize", FontSize.ToString());
            writer.WriteElementString("FontStretch", XamlWriter.Save(FontStretch));
            writer.WriteElementString("FontStyle", XamlWriter.Save(FontStyle));
            writer.WriteElementString("FontWeight", XamlWriter.Save(FontWeight));
            writer.WriteElementString("TextDecorations", XamlWriter.Save(TextDecorations));
            writer.WriteElementString("Foreground", XamlWriter.Save(Foreground));
        }

        public static bool operator ==(Font font1, Font font2)
        {
            // object.Equals is used instead of == so the check does not call this operator again
            // and recurse.
            if (object.Equals(font1, null) && object.Equals(font2, null))
            {
                return true;
            }
            // Exactly one null operand yields false; two non-null operands go to Equals(Font).
            return !object.Equals(font1, null) && !object.Equals(font2, null) && font1.Equals(font2);
        }

        public static bool operator !=(Font font1, Font font2)
        {
            return !(font1 == font2);
        }

        public override bool Equals(object obj)
        {
            // Null and any object of another type give false.
            if (!(obj is Font))
            {
                return false;
            }
            return Equals(obj as Font);
        }

        public override int GetHashCode()
        {
            // Hashes the same seven components that Equals compares, with XAML strings in place of
            // reference types, so equal fonts give equal hashes; null components count as 0 in the
            // XOR.
            object[] values = new object[] { ToXaml(FontFamily), FontSize, FontStretch, FontStyle, FontWeight, ToXaml(Foreground), ToXaml(TextDecorations) };
            return values.Select(x => x == null ? 0 : x.GetHashCode()).Aggregate((x, y) => x ^ y);
        }

        public bool Equals(Font other)
        {
            // This calls the overloaded operator with a null second operand: a null other makes it
            // return true and this method false, and a non-null other returns false without
            // reaching Equals again.
            if (other == null)
            {
                return false;
            }
            // Comparing XAML text makes two separately created brushes of the same color equal;
            // FontSize, by contrast, must match exactly as a double.
            return ToXaml(FontFamily) == ToXaml(other.FontFamily)
                && FontSize == other.FontSize
                && FontStretch == other.FontStretch
                && FontStyle == other.FontStyle
                && FontWeight == other.FontWeight
                && ToXaml(Foreground) == ToXaml(other.Foreground)
                && ToXaml(TextDecorations) == ToXaml(other.TextDecorations);
        }

        /// <summary>
        /// The XAML that WriteXml stores for a value, or null, so that families, brushes and
        /// decorations compare by value and not by reference.
        /// </summary>
        private static string ToXaml(object value)
        {
            // Null maps to null, so two fonts with the same property unset still compare equal.
            return value == null ? null : XamlWriter.Save(value);
        }
    }
}
