/*
 * Loads the TwitterFeed list from the backend's /twitter endpoint for a feed page to bind to.
 * Refresh, also reached through RefreshCommand, starts the download on a background task.
 * IsLoading is set on the main thread while the request runs, and it is cleared on success, on an
 * HTTP error status or on HttpRequestException. A failed request leaves the previous TweetFeed in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DRABETRO.Model;
using DRABETRO.Services;
using Xamarin.Forms;

namespace DRABETRO.ViewModel
{
    public class FeedViewModel : BaseViewModel
    {
        IList<TwitterFeed> _TweetFeed;
        public IList<TwitterFeed> TweetFeed
        {
            get
            {
                return _TweetFeed;
            }
            set
            {
                // This is a reference comparison, so assigning a newly deserialised list always
                // notifies, even when its items are the same.
                if(_TweetFeed != value)
                {
                    _TweetFeed = value;
                    OnPropertyChanged();
                }
            }
        }

        bool _IsLoading;
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            set
            {
                if (_IsLoading != value)
                {
                    _IsLoading = value;
                    OnPropertyChanged();
                }
            }
        }

        public Command RefreshCommand { get; internal set; }
        public string Title { get; internal set; }

        public FeedViewModel()
        {
            Title = "Feed";
            RefreshCommand = new Command(() => { Refresh(); });
        }

        public void Refresh()
        {
            // Moves the work off the calling thread; initAsync returns void, so nothing waits for
            // it.
            Task.Run(() => {
                initAsync();
            });
        }

        async void initAsync()
        {
            string BASE_URL = Helpers.Settings.BackendUrl;

            string path = "/twitter";

            Uri requestUri = new Uri(BASE_URL + path);
            HttpClient client = new HttpClient();

            Device.BeginInvokeOnMainThread(() => { IsLoading = true;});

            try {
                HttpResponseMessage result = await client.GetAsync(requestUri);

                if (result.IsSuccessStatusCode) {
                    // A non-success response leaves TweetFeed unchanged and only clears the
                    // loading flag.
                    TweetFeed = JsonConvert.DeserializeObject<IList<TwitterFeed>>(await result.Content.ReadAsStringAsync());
                }
                Device.BeginInvokeOnMainThread(() => { IsLoading = false; });
            }
            catch (HttpRequestException ex) {
                Device.BeginInvokeOnMainThread(() => { IsLoading = false; });
            }

        }
    }
}
