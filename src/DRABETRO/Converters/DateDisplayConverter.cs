/*
 * Turns a session's start and end times into German display text for data binding. Two one-way
 * converters pass a bound Session to static helpers. They return an empty string for a non-Session
 * value or when formatting throws. The helpers shift times to local time first, label today and
 * tomorrow "Heute" and "Morgen", and otherwise fall back to a day-and-month form.
 */
using System;

using Xamarin.Forms;
using System.Globalization;
using DRABETRO.Model;

namespace DRABETRO {
	class SessionDateDisplayConverter : IValueConverter {

		/// <summary>
		/// A null or non-Session value and any formatting exception all yield an empty string, so
		/// the bound text shows nothing instead of failing.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try {
				var session = value as Session;
				if (session == null) {
					return String.Empty;
				}
				return DateToolKit.GetDisplayName(session);
			} catch (Exception) {
			}
			return String.Empty;
		}

		/// <summary>
		/// Only one-way bindings work, because binding back throws.
		/// </summary>
		public object ConvertBack(object value,
		                          Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
	}

	public class SessionDetailDateDisplayConverter : IValueConverter {

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try {
				var session = value as Session;
				if (session == null) {
					return String.Empty;
				}
				// Unlike the list converter, this one adds a day label in front of the time range.
				return DateToolKit.GetDetailDisplayName(session);
			} catch (Exception) {
			}
			return String.Empty;
		}

		public object ConvertBack(object value,
			Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
	}

	public class DateToolKit {

		/// <summary>
		/// The day label follows the start time only. For example, a session today from 09:00 to
		/// 10:30 gives "Heute 09:00–10:30", while a session on 5 March that is neither today nor
		/// tomorrow gives "5. März, 09:00 - 10:30".
		/// </summary>
		public static string GetDetailDisplayName(Session session)
		{
			
			var d = session.start.ToLocalTime();
			var start = d.ToString ("HH:mm");
			var e = session.end.ToLocalTime();
			var end = e.ToString ("HH:mm");
			var culture = new CultureInfo ("de-DE");
			if (DateTime.Today.Year == d.Year) {
				if (DateTime.Today.DayOfYear == d.DayOfYear) {
					return String.Format ("Heute {0}–{1}", start, end);
				}
				if (DateTime.Today.DayOfYear + 1 == d.DayOfYear) {
					return String.Format ("Morgen {0}–{1}", start, end);
				}
			}
			var dateString = d.ToString ("M", culture);
			return String.Format ("{0}, {1} - {2}", dateString, start, end);
		}

		public static string GetDisplayName(Session session)
		{
			var start = session.start.ToLocalTime ();
			var cult = new CultureInfo ("de-DE");
			var startString = start.ToString ("HH:mm", cult);
			var end = session.end.ToLocalTime ();
			var endString = end.ToString ("HH:mm", cult);
			// Times use the 24-hour form, e.g. "14:00 – 15:30".
			return String.Format ("{0} – {1}", startString, endString);
		}

		public static string GetTimeString(DateTimeOffset date)
		{
			var d = date.ToLocalTime();
			var timeCult = new CultureInfo("de-DE");
			var timeString = d.ToString ("HH:mm", timeCult);
			if (DateTime.Today.Year == d.Year) {
				if (DateTime.Today.DayOfYear == d.DayOfYear) {
					return String.Format ("Heute {0}", timeString);
				}
				if (DateTime.Today.DayOfYear + 1 == d.DayOfYear) {
					return String.Format ("Morgen {0}", timeString);
				}
			}
			// The month is spelled out and dd keeps the leading zero, so 5 March at 14:30 gives
			// "05. März, 14:30".
			var dateCult = new CultureInfo ("de-DE");
			var monthString = d.ToString ("MMMM", dateCult);
			var dayString = d.ToString ("dd", dateCult);

			return String.Format ("{0}. {1}, {2}", dayString, monthString, timeString);
		}
	}
}
