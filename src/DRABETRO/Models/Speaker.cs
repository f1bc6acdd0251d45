/*
 * Plain data shape for a speaker: name, image reference and position text.
 */
using System;

namespace DRABETRO.Model
{
	public class Speaker
	{
		public String name { get; set; }
		public String image { get; set; }
		public String position { get; set; }
	}
}
