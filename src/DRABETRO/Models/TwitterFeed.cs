/*
 * Plain data holders for a feed post and its author, linked through the user property; no logic or
 * validation.
 */
using System;

namespace DRABETRO
{
    public class TwitterFeed
    {
        /// <summary>
        /// Typed as object, so any kind of value fits.
        /// </summary>
        public object id { get; set; }
        public String createdAt { get; set; }
        public User user { get; set; }
        public String mediaUrl { get; set; }
        public String text { get; set; }
    }
    public class User
    {
        public string name { get; set; }
        public string screenName { get; set; }
        public string profileImageUrl { get; set; }
    }
}
