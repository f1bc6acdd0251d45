/*
 * Maps a session tag string to a colour for binding, with a variant that returns white on Android
 * and uses the tag mapping on other platforms.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DRABETRO
{
	public class SessionTagConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Matching is exact and case-sensitive, so a lowercase tag, null or a non-string value
			// falls to the application's Primary resource colour.
			switch (value as string) {
				case "SESSION":
					return Color.FromHex ("1abc9c");
				case "WORKSHOP":
					return Color.FromHex ("34495e");
				case "KEYNOTE":
					return Color.FromHex ("9b59b6");
				default:
					return (Color)Application.Current.Resources ["Primary"];
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
    }

    public class MagicSessionTagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(Device.OS != TargetPlatform.Android) {
                // A new SessionTagConverter is created on each call; it holds no state, so this
                // gives the same colour as using it directly.
                return new SessionTagConverter().Convert(value, targetType, parameter, culture);
            } else {
                return Color.White;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
