/*
 * Prepends the binding parameter to the bound value for one-way display; converting back throws.
 */
using System;
using DRABETRO.ViewModel;
using Xamarin.Forms;
using System.Globalization;

namespace DRABETRO
{
    public class PraefixConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// Parameter "#" with value 5 gives "#5"; a null part formats as empty text.
			return string.Format("{0}{1}", parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
