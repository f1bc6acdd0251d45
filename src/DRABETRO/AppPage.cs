/*
 * Names each app page as an enum value; values follow declaration order, starting at zero.
 */
namespace DRABETRO
{
	public enum AppPage {
		Sessions, Feed, Events, MiniHacks, Sponsors, Venue, FloorMap, ConferenceInfo, Settings,
		Session, Speaker, Sponsor, Login, Event, Notification, TweetImage, WiFi, CodeOfConduct, Filter, Information, Tweet, TwitterFeed,Evals,About
	};
}
