/*
 * Fills two list views with fixed text labels, opens a page when a row is tapped, and sizes each
 * list's height to fit its rows. Selection is cleared after each tap so the same row can be tapped
 * again.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace DRABETRO
{
	public partial class InfoPage : ContentPage
	{		
		public InfoPage()
		{
			InitializeComponent();

			List<string> about = new List<string>();
			about.Add("Lizenzen");
			AboutList.ItemsSource = about;
			AboutList.ItemSelected += (sender, e) =>
			{				
				// Setting SelectedItem to null below raises ItemSelected again with no selection,
				// so this check stops a second navigation.
				if (AboutList.SelectedItem == null)
				{
					return;
				}	
				AboutList.SelectedItem = null;
				Navigation.PushAsync(new AboutPage());
			};

			List<string> others = new List<string>();
			others.Add("Speaker");
			others.Add("Veranstaltungsort");

			OthersList.ItemsSource = others;
			OthersList.ItemSelected += (sender, e) =>
			{
				if (OthersList.SelectedItem == null)
				{return;}

				// Dispatch goes by the row's text, so these cases must match the strings added to
				// others exactly.
				switch(e.SelectedItem as string){
					case "Speaker":Navigation.PushAsync(new SpeakerPage());break;
					case "Heatmap":Navigation.PushAsync(new HeatmapPage());break;
					case "Veranstaltungsort":Navigation.PushAsync(new VenuePage());break;
				}

				OthersList.SelectedItem = null;
			} ;


			var aboutCount = about.Count;
			// With two rows of height r, the height is 2r − 1 off Android and 2r + 3 on Android.
			var oneOffset = (Device.OS != TargetPlatform.Android) ? 1 : -aboutCount - 1;
			AboutList.HeightRequest = (aboutCount * AboutList.RowHeight) - oneOffset;

			var othersCount = others.Count;
			var othersOffset = (Device.OS != TargetPlatform.Android) ? 1 : -othersCount - 1;
			OthersList.HeightRequest = (othersCount * OthersList.RowHeight) - othersOffset;
		}
	}
}
