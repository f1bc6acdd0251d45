/*
 * Plain data shape for a location with a numeric id and a name.
 */
using System;

namespace DRABETRO.Model
{
	public class Location
	{
		public int id { get; set; }
		public String name { get; set; }
	}
}
