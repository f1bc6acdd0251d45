/*
 * Keeps per-session star ratings in a local Realm database and posts them to the backend together
 * with catering, organisation and comment scores. UpdateFeedbackForSessionId writes the ratings.
 * They are read back one at a time or joined with stored RealmSession rows, and SubmitFeedback
 * gathers them into one JSON form. Each call opens its own Realm instance from a shared
 * configuration. A successful post returns the server's response body as a voucher string.
 */
using DRABETRO.Model;
using DRABETRO.RealmObjects;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DRABETRO.Services.RealmExtensions;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;

namespace DRABETRO.Services
{
    public class FeedbackService : IFeedbackService
    {

        /// <summary>
        /// ShouldDeleteIfMigrationNeeded makes Realm delete the database instead of migrating it
        /// when the schema changes, so stored ratings are lost then.
        /// </summary>
        RealmConfiguration config = new RealmConfiguration()
        {
            ShouldDeleteIfMigrationNeeded = true
        };

        Realm GetRealmInstance()
        {
            return Realm.GetInstance(config);
        }

        public int GetFeedbackForSession(long id)
        {
            var realm = GetRealmInstance();
            var r = realm.Find<RealmFeedback>(id);

            // A session that was never rated has no row, so it reads as 0 stars.
            return r?.stars ?? 0;
        }

        public void UpdateFeedbackForSessionId(long id, int stars)
        {
            var realm = GetRealmInstance();
            var r = realm.Find<RealmFeedback>(id);
            // Looking up the primary key decides between insert and update, since adding a second
            // row with the same primary key would be rejected.
            if (r == null)
            {
                realm.Write(() =>
                {
                    var feedback = new RealmFeedback();
                    feedback.sessionid = id;
                    feedback.stars = stars;

                    realm.Add(feedback);
                });
                return;
            }
            realm.Write(() =>
            {
                // A managed Realm object may only be changed inside a write transaction.
                r.stars = stars;
            });
        }

        public IList<Session> GetSessionsWithFeedback()
        {
            var realm = GetRealmInstance();
            var r = realm.All<RealmFeedback>();
            var sessions = new List<Session>();
            foreach(var feedback in r)
            {
                // Ratings whose session is no longer stored are skipped, for example after
                // UpdateAllSessions has replaced the session list.
                var session = realm.Find<RealmSession>(feedback.sessionid)?.toSession();
                if (session != null)
                {
                    session.feedback = feedback.stars;
                    sessions.Add(session);
                }
            }
            return sessions;
        }

        public async Task<FeedbackWrapper> SubmitFeedback(int catering, int organisation, string comment)
        {
            var realm = GetRealmInstance();
            var r = realm.All<RealmFeedback>();

            var feedbackForm = new FeedbackForm() { catering = catering, organisation = organisation, comment = comment, sessions = new List<FeedbackFormSessionRating>() };
            foreach (var feedback in r)
            {
                // Only the session id and star count are sent, one entry per rating; a row with
                // sessionid 7 and stars 4 becomes session.id 7, stars 4.
                var session = new FeedbackFormSessionRating() { session = new FeedbackFormSession() { id = feedback.sessionid }, stars = feedback.stars };
                feedbackForm.sessions.Add(session);
            }

            var url = Helpers.Settings.BackendUrl + "/feedback";
            var contentType = "application/json";
            var output = JsonConvert.SerializeObject(feedbackForm);
            // Creating the HttpClient
            HttpClient client = new HttpClient();
            try
            {
                HttpResponseMessage result = await client.PostAsync(url, new StringContent(output,Encoding.UTF8,contentType));

                // Any non-success status gives Error with no voucher; only HttpRequestException is
                // caught, so other exceptions reach the caller.
                if (result.IsSuccessStatusCode)
                {
                    var response = await result.Content.ReadAsStringAsync();
                    return new FeedbackWrapper()
                    {
                        Status = StatusCode.Success,
                        Voucher = response
                    };
                }
                else
                {
                    return new FeedbackWrapper()
                    {
                        Status = StatusCode.Error
                    };
                }
            }
            catch (HttpRequestException ex)
            {
                return new FeedbackWrapper()
                {
                    Status = StatusCode.Error
                };
            }
        }

    }

    /// <summary>
    /// Result of SubmitFeedback; Voucher is set only when Status is Success.
    /// </summary>
    public class FeedbackWrapper
    {
        public StatusCode Status { get; set; }
        public string Voucher { get; set; }
    }
}
