/*
 * Session data shape deserialized with Json.NET, mapping JSON keys that differ from the property
 * names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DRABETRO.Model
{
	public class Session
	{
		public Int64 id { get; set; }
		public String title { get; set; }

		[JsonConverter(typeof(UtcDateTimeOffsetConverter))]
		public DateTimeOffset start { get; set; }

		/// <summary>
		/// Read from the JSON key "ende" through the custom converter.
		/// </summary>
		[JsonConverter(typeof(UtcDateTimeOffsetConverter))]
		[JsonProperty("ende")]
		public DateTimeOffset end { get; set; }

		/// <summary>
		/// Filled from the singular JSON key "speaker".
		/// </summary>
		[JsonProperty("speaker")]
		public IList<Speaker> speakers { get; set; }

		public Location location { get; set; }
		public String description { get; set; }
		public String tag { get; set; }

		public int feedback { get; set; }
	}
}
