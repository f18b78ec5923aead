/*
 * Turns a line thickness into an arrow head size: five times the thickness, but never under 8.
 */
using System;
using System.Windows.Data;

namespace TreeBuilder
{
	public class ArrowHeadWidthConverter : IValueConverter
	{
		private const double Multiplier = 5;
		private const double MinValue = 8;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double typedValue = (double) value;
			// Thickness 1 gives max(5, 8) = 8, and thickness 3 gives 15.
			return Math.Max(typedValue * Multiplier, MinValue);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double typedValue = (double) value;
			return Math.Max(typedValue / Multiplier, MinValue);
		}
	}
}
