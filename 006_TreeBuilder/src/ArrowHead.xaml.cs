/*
 * A WPF user control for an arrowhead that keeps its Brush and IsBeingPrinted values in dependency
 * properties, so XAML can set, style or bind them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Size = System.Windows.Size;

namespace TreeBuilder
{
	/// <summary>
	/// Interaction logic for ArrowHead.xaml
	/// </summary>
	public partial class ArrowHead:UserControl,IPrintable
	{
		/// <summary>
		/// The default metadata makes Brush read as Brushes.Black until something assigns it.
		/// </summary>
		public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush",
																typeof( Brush ),
																typeof( ArrowHead ),
																new UIPropertyMetadata( Brushes.Black ) );

		public Brush Brush
		{
			get
			{
				var foo = GetValue(BrushProperty);
				// GetValue returns object, so the value is cast back to the registered Brush type.
				return (Brush)foo;
			}
			set { SetValue(BrushProperty, value); }
		}

		public ArrowHead()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Defaults to false until a caller sets it.
		/// </summary>
		public static readonly DependencyProperty IsBeingPrintedProperty = DependencyProperty.Register("IsBeingPrinted",
																typeof( bool ),
																typeof( ArrowHead ),
																new UIPropertyMetadata( false));

		public bool IsBeingPrinted
		{
			get { return (bool)GetValue(IsBeingPrintedProperty); }
			set { SetValue(IsBeingPrintedProperty, value); }
		}

	}
}
