/*
 * A list view that always asks the base class to recycle cell elements.
 */
using Xamarin.Forms;

namespace DRABETRO 
{
	public class GroupedListView : ListView
	{
		public GroupedListView () : base(Xamarin.Forms.ListViewCachingStrategy.RecycleElement)
		{
		}
	}
}
