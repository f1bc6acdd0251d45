/*
 * Declares small control subclasses: CardView, NonScrollableListView and DetailTextCell only add a
 * type, LabelSection fixes font size and margin, and HeaderDivider and FooterDivider draw a
 * one-unit ListSeparator-coloured line.
 */
using Xamarin.Forms;

namespace DRABETRO
{
	public class CardView : ContentView
	{
	}

	public class LabelSection : Label
	{
		public LabelSection()
		{
			FontSize = 14;
			Margin = new Thickness(16, 0, 0, 6);
		}
	}

	public class HeaderDivider : BoxView
	{
		public HeaderDivider()
		{
			HeightRequest = 1;
			BackgroundColor = (Color)Application.Current.Resources["ListSeparator"];
		}
	}

	public class FooterDivider : HeaderDivider
	{
	}

	public class NonScrollableListView : ListView
	{
	}

	public class DetailTextCell : TextCell
	{
	}
}
