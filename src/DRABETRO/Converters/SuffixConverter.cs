/*
 * Appends the binding parameter to the bound value for one-way display; converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DRABETRO
{
	public class SuffixConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Value 5 with parameter "%" gives "5%".
			return string.Format ("{0}{1}", value, parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
