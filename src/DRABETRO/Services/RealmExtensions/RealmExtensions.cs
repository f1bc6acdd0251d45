/*
 * Converts stored Realm objects back into model objects for the services and view models.
 * toSession builds a Session and hands its location and each speaker to toLocation and toSpeaker.
 * The results are new plain objects copied field by field.
 */
using Realms;
using DRABETRO.RealmObjects;
using System.Collections.Generic;
using Location = DRABETRO.Model.Location;

namespace DRABETRO.Services.RealmExtensions
{
    public static class RealmExtensions
    {
        public static Model.Session toSession(this RealmSession rs)
        {
			var s = new Model.Session()
			{
				title = rs.title,
				description = rs.description,
				end = rs.end,
				feedback = rs.feedback,
				start = rs.start,
				id = rs.id,
				tag = rs.tag,
				location = toLocation(rs.location),
				speakers = new List<Model.Speaker>()
			};

            foreach(var speaker in rs.speakers)
            {
                s.speakers.Add(toSpeaker(speaker));
            }
			return s;
        }

        public static Model.Speaker toSpeaker(this RealmSpeaker rs)
        {
            return new Model.Speaker()
            {
                image = rs.image,
                name = rs.name,
                position = rs.position
            };
        }

        public static Model.Location toLocation(this RealmLocation rl)
        {
            // rl must not be null; a session stored without a location would throw here.
            return new Location()
            {
                id = rl.id,
                name = rl.name
            };
        }
    }
}
