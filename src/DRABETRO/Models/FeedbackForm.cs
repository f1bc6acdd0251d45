/*
 * Shapes a feedback submission: star ratings per session, two overall scores and a comment.
 */
using System;
using System.Collections.Generic;

namespace DRABETRO.Model
{
	public class FeedbackForm
	{
		public IList<FeedbackFormSessionRating> sessions { get; set; }
		public int catering { get; set; }
		public int organisation { get; set; }
		public string comment { get; set; }
	}

	public class FeedbackFormSessionRating
	{
		public FeedbackFormSession session { get; set; }
		/// <summary>
		/// A public field, not a property; an unrated session keeps 0.
		/// </summary>
		public int stars = 0;
	}

	public class FeedbackFormSession
	{
		public Int64 id { get; set; }
	}
}
