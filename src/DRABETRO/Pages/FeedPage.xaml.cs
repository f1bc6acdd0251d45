/*
 * Binds a list page to a new FeedViewModel, opens the chosen tweet's web address, and asks the
 * view model to refresh whenever the page appears.
 */
using System;

using Xamarin.Forms;

namespace DRABETRO
{
    public partial class FeedPage : ContentPage
    {
        ViewModel.FeedViewModel _vm;

        public FeedPage()
        {
            InitializeComponent();

            _vm = new ViewModel.FeedViewModel();

            BindingContext = _vm;

            Title = _vm.Title;

            TwitterList.ItemSelected += (sender, e) => {
                var item = TwitterList.SelectedItem as TwitterFeed;
                // Clearing the selection below raises ItemSelected again with no item, and this
                // check makes that second call do nothing.
                if (item != null)
                {
                    Device.OpenUri(new Uri(string.Format("https://twitter.com/{0}/status/{1}", item.user?.screenName, item.id)));

                    // Resetting the selection lets the same row be tapped again.
                    TwitterList.SelectedItem = null;
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _vm?.Refresh();
        }
    }
}
