/*
 * Converts a thickness to text for WPF binding and back. Text going back is parsed with a comma or
 * dot decimal mark and raised to at least 0.5.
 */
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace TreeBuilder
{
	public class ThicknessConverter : IValueConverter
	{
		const double MinThickness = 0.5;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var str = (String)value;
			str = str.Replace(",", ".");
			var d = Double.Parse(str, CultureInfo.InvariantCulture);

			// For example, "0,2" parses to 0.2 and is returned as 0.5.
			return Math.Max(MinThickness, d);
		}
	}
}
