/*
 * One-way XAML binding converters that turn a Session, a collection or a string into a bool, a
 * location array or an image source. Each Convert copes with null or wrong-typed input through
 * as-casts and null propagation, and each ConvertBack throws.
 */
using System;
using Xamarin.Forms;
using DRABETRO.Model;
using System.Globalization;

namespace DRABETRO {
	class AbstractVisibleConverter : IValueConverter {
		/// <summary>
		/// True only when the value is a Session whose description has a non-whitespace character;
		/// null or a non-Session gives false.
		/// </summary>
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

	class LocationsVisibleConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Either the location or its name may be null, and either case yields false.
			return !String.IsNullOrWhiteSpace((value as Session)?.location?.name);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}

	class LocationListConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var location = (value as Session)?.location;
			// Wraps the single location in a one-element array so list controls can bind to it; a
			// missing location or a non-Session gives an empty array rather than null.
			return location == null ? new Location[0] : new[] { location };
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}

	class ListVisibleConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Yields true when the collection is empty, and also when the value is not an
			// ICollection at all, because the null count falls back to zero.
			return ((value as System.Collections.ICollection)?.Count ?? 0) == 0;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}

	class StringIsNullOrWhitespaceConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return String.IsNullOrWhiteSpace(value as string);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}

	class StringIsNotNullOrWhitespaceConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return !String.IsNullOrWhiteSpace(value as string);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}

	class SpeakerImageConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var image = value as string;
			// Null, empty or whitespace image strings fall back to the bundled generic profile
			// picture.
			if (String.IsNullOrWhiteSpace(image))
				return ImageSource.FromFile("profile_generic.png");
			// Only a well-formed absolute URI is loaded remotely; anything else, such as a bare
			// file name, is loaded as a local file.
			return Uri.IsWellFormedUriString(image, UriKind.Absolute) ? ImageSource.FromUri(new Uri(image)) : ImageSource.FromFile(image);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
