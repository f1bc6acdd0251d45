/*
 * Loads package licence entries from an embedded JSON resource on a background task, then fills
 * and sizes the list on the main thread. Tapping a row opens that entry's licence URL and clears
 * the selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DRABETRO {
	public partial class AboutPage : ContentPage {

		void init() {
			Assembly assembly = typeof(AboutPage).GetTypeInfo().Assembly;
			Stream stream = assembly.GetManifestResourceStream("DRABETRO.packageinfo.json");
			List<Packageinfo> licencelistsource;

			using (var _streamReader = new StreamReader(stream))
			using (var _jsonTextReader = new JsonTextReader(_streamReader))
			{
				var serializer = new JsonSerializer();
				licencelistsource = serializer.Deserialize<List<Packageinfo>>(_jsonTextReader);
			}


			// init runs from Task.Run, so the list's properties are set back on the main thread.
			Device.BeginInvokeOnMainThread(() =>
			{
				LicenceList.ItemsSource = licencelistsource;
				int count = licencelistsource.Count;
				// For 10 rows of height 40, non-Android gives 400 - 1 = 399, while Android gives
				// specific = -11, so 400 + 11 = 411.
				int specific = (Device.OS != TargetPlatform.Android ? 1 : (-1 * count) - 1);
				LicenceList.HeightRequest = (count * LicenceList.RowHeight) - specific;
			});
		}


		public AboutPage() {
			InitializeComponent();
			LicenceList.ItemTapped += (sender, e) => {
				if (LicenceList.SelectedItem == null) { return; } // don't do anything if we just de-selected the row

				var item = e.Item as Packageinfo;
				string url = item?.licence;
				if (url != null) {
					Device.OpenUri(new Uri(url));
				}
				((ListView)sender).SelectedItem = null; // de-select the row

			};
			LicenceList.HeightRequest = 0;
			Task.Run(() => {
				init();
			});
		}
	}
}
