/*
 * A Newtonsoft.Json converter, limited to DateTimeOffset, that accepts each form the reader may
 * hand over for a date token and writes the round-trip text form.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace DRABETRO
{
	// Reads an ISO-8601 date-time; one without an offset is taken as UTC. Writes ISO-8601.
	public class UtcDateTimeOffsetConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(DateTimeOffset);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.Value is DateTimeOffset offset)
				return offset;
			// Json.NET's default date parsing yields a DateTime; an Unspecified kind is pinned to
			// offset zero, e.g. 09:00 becomes 09:00+00:00, while Local or Utc keep their instant.
			if (reader.Value is DateTime date)
				return date.Kind == DateTimeKind.Unspecified ? new DateTimeOffset(date, TimeSpan.Zero) : new DateTimeOffset(date);
			// A raw string is left when date parsing is off; AssumeUniversal gives a string
			// without an offset the UTC offset.
			return DateTimeOffset.Parse((string)reader.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Format "o" keeps the offset, e.g. 2017-11-23T09:00:00.0000000+00:00.
			writer.WriteValue(((DateTimeOffset)value).ToString("o", CultureInfo.InvariantCulture));
		}
	}
}
