/*
 * Lists speakers and opens a sessions page for the tapped one.
 */
using Xamarin.Forms;

using DRABETRO.ViewModel;

namespace DRABETRO
{
	public partial class SpeakerPage : ContentPage
	{
		private SpeakersViewModel _vm { get; set; }

		public SpeakerPage()
		{
			InitializeComponent();

			_vm = new SpeakersViewModel();
			BindingContext = _vm;

			SpeakerList.ItemSelected += (sender, e) => {
				var speaker = e.SelectedItem as Model.Speaker;
				if (speaker != null)
				{
					// Clearing re-fires ItemSelected with null, which the check above skips, and
					// lets the same row be tapped again.
					SpeakerList.SelectedItem = null;
					Navigation.PushAsync (new SessionsPage (speaker));
				}
			};
		}
	}
}
