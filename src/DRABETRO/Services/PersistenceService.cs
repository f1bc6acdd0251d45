/*
 * Caches downloaded sessions, with their speakers and locations, in a local Realm database so they
 * can be shown without a connection. UpdateAllSessions replaces the whole cache in one write
 * transaction, building one RealmSession per Session with new RealmSpeaker and RealmLocation
 * objects. Reads map stored objects back to model types through the RealmExtensions helpers.
 * GetAllSpeakers flattens speakers across all sessions and drops repeats by name.
 */
using DRABETRO.Model;
using DRABETRO.RealmObjects;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using DRABETRO.Services.RealmExtensions;
using System.Collections;
using Xamarin.Forms;

namespace DRABETRO.Services
{
    public class PersistenceService : IPersistenceService
    {

        RealmConfiguration config = new RealmConfiguration()
        {
            ShouldDeleteIfMigrationNeeded = true
        };

        Realm GetRealmInstance()
        {
            return Realm.GetInstance(config);
        }

        public SessionWrapper GetAllSessions()
        {
            var realm = GetRealmInstance();
            var realmSessions = realm.All<RealmSession>().ToList();

            // An empty cache reports Error, and SessionOverviewModel then skips filling its list.
            if(realmSessions.Count == 0)
            {
                return new SessionWrapper()
                {
                    Status = StatusCode.Error
                };
            }

            var sessions = new List<Session>();
            foreach(var realmSession in realmSessions)
            {
                sessions.Add(realmSession.toSession());
            }

            return new SessionWrapper()
            {
                Sessions = sessions,
                Status = StatusCode.Success
            };
        }

        public IList<Speaker> GetAllSpeakers()
        {
            var realm = GetRealmInstance();
            // A speaker of several sessions is stored once per session, so repeats are removed by
            // name after sorting; Distinct keeps the first of each name, so rows A, A, B give A,
            // B. ToList materialises the sorted results so the custom comparer runs in memory.
            var realmSpeakers = realm.All<RealmSpeaker>().OrderBy(x => x.name).ToList().Distinct(new DistinctItemComparer());

            var speakers = new List<Speaker>();

            foreach (var rsp in realmSpeakers){
                speakers.Add(rsp.toSpeaker()); 
            }

            return speakers;
        }

        public Session GetSessionById(long id)
        {
            var realm = GetRealmInstance();
            return realm.Find<RealmSession>(id)?.toSession();
        }

        public void UpdateAllSessions(IList<Session> Sessions)
        {
            var realm = GetRealmInstance();
            // Deletion and insertion share one transaction, so the cache changes as a whole or not
            // at all.
            realm.Write(() =>
            {
                // Speakers and locations are removed together with the sessions because each
                // import creates fresh copies of them.
                if(realm.All<RealmSession>().Count() > 0)
                {
                    // Wipe all data and replace by new
                    realm.RemoveAll<RealmSession>();
                    realm.RemoveAll<RealmSpeaker>();
                    realm.RemoveAll<RealmLocation>();
                }
                foreach (var session in Sessions)
                {
                    var realmSession = new RealmSession();

                    // Speakers and the location are attached before Add, so Realm adds them along
                    // with the session as linked objects.
                    CreateSpeakers(realm, session, realmSession);
                    CreateLocations(realm, session, realmSession);

                    realmSession.id = session.id;
                    realmSession.description = session.description;
                    realmSession.end = session.end;
                    realmSession.feedback = session.feedback;
                    realmSession.start = session.start;
                    realmSession.tag = session.tag;
                    realmSession.title = session.title;

                    realm.Add(realmSession);
                }
            });
        }

        /// <summary>
        /// Copies each speaker into a new RealmSpeaker on the session's list; s.speakers must not
        /// be null.
        /// </summary>
        void CreateSpeakers(Realm realm, Session s, RealmSession rs)
        {
            foreach (var speaker in s.speakers)
            {
                var rs_speaker = new RealmSpeaker();
                rs_speaker.image = speaker.image;
                rs_speaker.name = speaker.name;
                rs_speaker.position = speaker.position;
                rs.speakers.Add(rs_speaker);
            }
        }

        /// <summary>
        /// Each session gets its own RealmLocation even when sessions share a location id;
        /// s.location must not be null.
        /// </summary>
        void CreateLocations(Realm realm, Session s, RealmSession rs)
        {
            rs.location = new RealmLocation();
            rs.location.id = s.location.id;
            rs.location.name = s.location.name;
        }

        // A custom comparer to compare two RealmSpeakers
        private class DistinctItemComparer : IEqualityComparer<RealmSpeaker>
        {

            /// <summary>
            /// Speakers count as equal when their names match, and image and position are ignored;
            /// a null name makes GetHashCode throw.
            /// </summary>
            public bool Equals(RealmSpeaker x, RealmSpeaker y)
            {
                return x.name == y.name;
            }

            public int GetHashCode(RealmSpeaker obj)
            {
                return obj.name.GetHashCode();
            }
        }

    }
}
