/*
 * Reports whether a bound Session lists at least one speaker, for use as a visibility flag.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using DRABETRO.Model;
using System.Globalization;

namespace DRABETRO
{
	class SpeakersVisibleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var s = value as Session;
			// The is test short-circuits, so a null or non-Session value returns false before s is
			// used.
			return value is Session && s.speakers.Count() > 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
