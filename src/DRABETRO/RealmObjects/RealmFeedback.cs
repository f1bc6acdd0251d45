/*
 * Stores one star rating per session in Realm, keyed by session id.
 */
using Realms;

namespace DRABETRO.RealmObjects
{
    public class RealmFeedback : RealmObject
    {
        [PrimaryKey]
        public long sessionid { get; set; }
        public int stars { get; set; }
    }
}
