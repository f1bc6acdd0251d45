/*
 * Shows one session's details through a view model built from it, sizes the speaker list to its
 * rows, opens a speaker's sessions page on selection, and swaps the title to the session title
 * after scrolling past the date.
 */
using DRABETRO.Helpers;
using DRABETRO.Model;
using DRABETRO.Services;
using DRABETRO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace DRABETRO
{
    public partial class SessionDetailPage : ContentPage
    {
        Session session;
        SessionDetailViewModel _vm;
        public SessionDetailPage(Session session)
        {
            InitializeComponent();
            this.session = session;
            _vm = new SessionDetailViewModel(session);
            this.BindingContext = _vm;
            ListViewSpeakers.ItemSelected += SpeakerViewTapped;
            // Falls back to 0 if the view model, session or speaker list is null.
            var numberOfSpeaker = _vm?.Session?.speakers?.Count ?? 0;

            // Example: 3 speakers at row height 40 give 120 - 1 = 119 off Android and 120 + 4 =
            // 124 on Android.
            var adjustHeight = Device.RuntimePlatform != Device.Android ? 1 : -numberOfSpeaker - 1;
            ListViewSpeakers.HeightRequest = (numberOfSpeaker * ListViewSpeakers.RowHeight) - adjustHeight;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MainScroll.Scrolled += MainScroll_Scrolled;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MainScroll.Scrolled -= MainScroll_Scrolled;
        }

        void SpeakerViewTapped(object sender, SelectedItemChangedEventArgs e)
        {
            var speaker = e.SelectedItem as Speaker;
            if (speaker != null)
            {
                // Clearing lets the same speaker be picked again; the resulting null selection is
                // skipped by the check above.
                ListViewSpeakers.SelectedItem = null;
                Navigation.PushAsync(new SessionsPage(speaker));
            }
        }

        void MainScroll_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollY > SessionDate.Y)
            {
                Title = _vm?.Session.title;
            }
            else
            {
                Title = "Session Details";
            }
        }
    }
}
