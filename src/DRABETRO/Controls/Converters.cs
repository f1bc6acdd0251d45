using System;
using Xamarin.Forms;
using DRABETRO.Model;
using System.Globalization;

namespace DRABETRO {
	class AbstractVisibleConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return !String.IsNullOrWhiteSpace((value as Session)?.description);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}

	class TagVisibleConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return !String.IsNullOrWhiteSpace((value as Session)?.tag);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
