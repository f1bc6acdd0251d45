/*
 * Lists sessions through a SessionOverviewModel bound as the page's context, built with or without
 * a Speaker. Tapping a session opens its detail page; the tap handler is attached only while the
 * page is visible.
 */
using DRABETRO.Model;
using DRABETRO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DRABETRO
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SessionsPage : ContentPage
	{
        private readonly Speaker item;

        public SessionsPage()
		{
			InitializeComponent();
			BindingContext = new SessionOverviewModel();
		}


        public SessionsPage(Speaker item)
        {
            InitializeComponent();
            BindingContext = new SessionOverviewModel(item);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing stops repeated appearances from
            // stacking duplicate handlers.
            ListViewSessions.ItemTapped += ListViewTapped;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ListViewSessions.ItemTapped -= ListViewTapped;
        }

        private void ListViewTapped(object sender, ItemTappedEventArgs e)
        {
            var l = sender as ListView;
            var s = e.Item as Session;
            // Ignores taps from anything but a ListView, or on items that are not sessions.
            if (l == null || s == null)
                return;
            // Clears the selection so the tapped row does not stay highlighted when the user
            // returns.
            l.SelectedItem = null;
            Navigation.PushAsync(new SessionDetailPage(s));
        }
    }
}
