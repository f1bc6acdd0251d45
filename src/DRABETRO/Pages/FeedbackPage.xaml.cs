/*
 * Binds the page to a voucher view model, refreshes it on each appearance, opens a feedback form
 * from one button, and clears the stored voucher setting before refreshing.
 */
using System;

using Xamarin.Forms;

namespace DRABETRO
{
	public partial class FeedbackPage
	{

		private DRABETRO.ViewModel.VoucherViewModel _vm;

		public FeedbackPage()
		{
			InitializeComponent();

			_vm = new  DRABETRO.ViewModel.VoucherViewModel();
			BindingContext = _vm;

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Subscribed here and removed in OnDisappearing, so each appearance attaches the
			// handler once; otherwise repeated visits would push several form pages per click.
			ToFeedBackButton.Clicked += ToFeedBackButton_Clicked;
			_vm.refresh();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			ToFeedBackButton.Clicked -= ToFeedBackButton_Clicked;
		}

		void ToFeedBackButton_Clicked(object sender, EventArgs e)
		{
            Navigation.PushAsync(new FeedbackFormPage());
		}


		void Handle_Clicked(object sender, EventArgs e)
		{
			// The setting is cleared before refresh so the view model reloads after the change.
			Helpers.Settings.Voucher_2017 = null;
			_vm.refresh();
		}


	}
}
