/*
 * Shows a feedback form whose view model gets a command that pops this page. The form is bound to
 * that view model, and the sessions list is resized whenever the view model reports a new Sessions
 * value. Tapping a session opens its detail page, and each appearance refreshes the view model.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DRABETRO.Model;
using DRABETRO.ViewModel;

namespace DRABETRO
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class FeedbackFormPage : ContentPage
	{
		FeedbackViewModel _vm;
		public Command SubmitCommand;
		public FeedbackFormPage ()
		{
			InitializeComponent ();
			if (Device.OS == TargetPlatform.iOS) {
				var send = new ToolbarItem () {
					Text = "Submit"
				};
				send.SetBinding (MenuItem.CommandProperty, "Submit");
				ToolbarItems.Add (send);
			}

			_vm = new FeedbackViewModel (new Command(()=>Navigation.PopAsync()));
			BindingContext = _vm;
			SubmitCommand = _vm.Submit;
			_vm.PropertyChanged += FeedbackFormPage_PropertyChanged;
			// The list starts collapsed until a Sessions change sets its height.
			ListViewSessions.HeightRequest = 0;
			ListViewSessions.ItemSelected += (sender, e) => {
				if (e.SelectedItem == null)
					return;
				// Clearing the selection lets the same row be tapped again; the resulting null
				// selection is ignored by the guard above.
				ListViewSessions.SelectedItem = null;
				Navigation.PushAsync (new SessionDetailPage (e.SelectedItem as Session));
			};}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_vm?.Refresh();
		}

		void FeedbackFormPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Sessions") {
				var elements = _vm?.Sessions?.Count ?? 0;
				// With 3 sessions and RowHeight 40, Android gives spaces -4 and a height of 124;
				// other platforms give 119.
				var spaces = Device.OS == TargetPlatform.Android ? -elements - 1 : 1;
				ListViewSessions.HeightRequest = elements * ListViewSessions.RowHeight - spaces;
			}
		}

	}
}
