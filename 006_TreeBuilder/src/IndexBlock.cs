/*
 * Shows a small text block pinned to the right of a tree node, raised or lowered by IndexType. It
 * saves and loads its text, font and index type as XML. RefreshPoints reads the node's position
 * and both controls' actual heights, so it needs calling again after layout or after the node
 * moves. Font values are stored as XAML strings and checked node by node before they are parsed
 * back.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace TreeBuilder
{
	/// <summary>
	/// Interaction logic for IndexBlock.xaml
	/// </summary>
	public partial class IndexBlock : UserControl, IAdorner, IXmlSerializable, IPrintable
	{
		public static readonly DependencyProperty IsBeingPrintedProperty =
			DependencyProperty.Register("IsBeingPrinted", typeof(bool), typeof(IndexBlock), new UIPropertyMetadata(false));

		public IndexBlock()
		{
			InitializeComponent();

			// Z-index 3 draws the block over canvas siblings that have a lower Z-index.
			Canvas.SetZIndex(this, 3);
		}

		/// <summary>
		/// RefreshPoints does nothing while this is null.
		/// </summary>
		public TreeNode Element
		{
			get;
			set;
		}

		/// <summary>
		/// The block starts 4 units left of the node's right edge, so it overlaps the node
		/// slightly.
		/// </summary>
		private double ElementHorizontalMargin
		{
			get { return 4; }
		}

		private double ElementVerticalMargin
		{
			get { return Element.ActualHeight / 4; }
		}

		private double VerticalMargin
		{
			get { return ActualHeight / 6; }
		}

		/// <summary>
		/// Uses the ActualHeight of both controls, which stays 0 until they have been laid out.
		/// </summary>
		public void RefreshPoints()
		{
			if (Element == null)
				return;

			double left = Element.RightCenter.X - ElementHorizontalMargin;
			double top;

			switch (IndexType)
			{
				case IndexTypes.Upper:
					// Upper takes the higher of two tops. A node 40 high with centre Y = 100 and a
					// block 18 high give min(100 - 9 + 10, 100 - 3) = 97.
					top = Math.Min(Element.Center.Y - ActualHeight / 2 + ElementVerticalMargin, Element.Center.Y - VerticalMargin);
					break;
				case IndexTypes.Lower:
					// Lower takes the lower of two tops. With the node's bottom at 120 and its
					// right centre at 100, the same sizes give max(120 - 9 - 10, 100 - 3) = 101.
					top = Math.Max(Element.BottomCenter.Y - ActualHeight / 2 - ElementVerticalMargin, Element.RightCenter.Y - VerticalMargin);
					break;
				default:
					// Any other IndexType puts the block's top at the node's right centre.
					top = Element.RightCenter.Y;
					break;
			}

			Canvas.SetLeft(this, left);
			Canvas.SetTop(this, top);
		}


		public IndexTypes IndexType
		{
			get;
			set;
		}

		public bool IsBeingPrinted
		{
			get { return (bool) GetValue(IsBeingPrintedProperty); }
			set { SetValue(IsBeingPrintedProperty, value); }
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Reads back what WriteXml writes. FontSize has its commas turned into dots for the
		/// invariant culture, IndexType is read as an integer, and a missing element throws
		/// NullReferenceException.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			XDocument doc = XDocument.Load(reader);
			XElement root = doc.Root;

			TextBlock.Text = root.Element("Text").Value;
			TextBlock.FontFamily = (FontFamily) ParseXaml(root.Element("FontFamily").Value, typeof(FontFamily));
			TextBlock.FontSize = double.Parse(root.Element("FontSize").Value.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
			TextBlock.FontStretch = (FontStretch) ParseXaml(root.Element("FontStretch").Value, typeof(FontStretch));
			TextBlock.FontStyle = (FontStyle) ParseXaml(root.Element("FontStyle").Value, typeof(FontStyle));
			TextBlock.FontWeight = (FontWeight) ParseXaml(root.Element("FontWeight").Value, typeof(FontWeight));
			TextBlock.TextDecorations = (TextDecorationCollection) ParseXaml(root.Element("TextDecorations").Value, typeof(TextDecorationCollection));
			TextBlock.Foreground = (Brush) ParseXaml(root.Element("Foreground").Value, typeof(Brush));
			IndexType = (IndexTypes) int.Parse(root.Element("IndexType").Value);
		}

		/// <summary>
		/// Walks the XAML once before parsing it, allowing only the objects that a font's values are
		/// built of (Font.IsFontXamlType) and only the listed XAML directives. Anything else throws
		/// XamlParseException before XamlReader.Parse builds an object.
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
						if (!FontDialogSample.Font.IsFontXamlType(type))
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

		public void WriteXml(XmlWriter writer)
		{
			// Written raw so that xml:space="preserve" marks the text's whitespace as significant.
			// SecurityElement.Escape first turns &, <, >, quotes and apostrophes into entities.
			writer.WriteRaw("<Text xml:space=\"preserve\">" + SecurityElement.Escape(TextBlock.Text) + "</Text>");

			writer.WriteElementString("FontFamily", XamlWriter.Save(TextBlock.FontFamily));
			writer.WriteElementString("FontSize", TextBlock.FontSize.ToString());
			writer.WriteElementString("FontStretch", XamlWriter.Save(TextBlock.FontStretch));
			writer.WriteElementString("FontStyle", XamlWriter.Save(TextBlock.FontStyle));
			writer.WriteElementString("FontWeight", XamlWriter.Save(TextBlock.FontWeight));
			writer.WriteElementString("TextDecorations", XamlWriter.Save(TextBlock.TextDecorations));
			writer.WriteElementString("Foreground", XamlWriter.Save(TextBlock.Foreground));
			// Stored as the enum's integer, which matches the int.Parse in ReadXml.
			writer.WriteElementString("IndexType", ((int) IndexType).ToString());
		}
	}
}
