/*
 * Builds the time-grouped session list for the schedule, either for all sessions or only for those
 * of one speaker. Both constructors run initAsync on a background task. initAsync first shows the
 * Realm cache; then, for the full schedule only, it downloads fresh sessions, shows them and
 * rewrites the cache. Changes to GroupedSessions and the IsBusy reset are posted to the main
 * thread. Download failures are reported through MessagingCenter with an "Error" message.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using DRABETRO.Services;
using System.Collections.Generic;
using DRABETRO.Helpers;

namespace DRABETRO.ViewModel
{
	public class SessionOverviewModel : BaseViewModel
	{
        Model.Speaker speaker;
		ObservableCollection<Group> _groupedSessions = new ObservableCollection<Group>();
		public ObservableCollection<Group> GroupedSessions
		{
			get { return _groupedSessions; }
			set
			{
                if(_groupedSessions != value)
                {
                    _groupedSessions = value;
                    OnPropertyChanged("GroupedSessions");
                }
			}
		}

		bool _isbusy { get; set; }
		public bool IsBusy
		{
			get { 
				return _isbusy; 
			}
			set
			{
				_isbusy = value;
				OnPropertyChanged();
			}
		}

		public Command ForceRefreshCommand { get; private set; }

        bool _PullToRefresh;
		public bool PullToRefresh
		{
            get
            {
                return _PullToRefresh;
            }
            set
            {
                if(_PullToRefresh != value)
                {
                    _PullToRefresh = value;
                    OnPropertyChanged();
                }
            }
		}

		public SessionOverviewModel()
		{
			// Pull-to-refresh reruns only the download; the cache is not read again.
			ForceRefreshCommand = new Command(async (obj) =>
			{
				await downloadSessions();
			}
		            );
			PullToRefresh = true;

			Task.Run(() => initAsync());
		}

        /// <summary>
        /// Speaker mode never downloads and turns pull-to-refresh off, so it shows only what the
        /// cache holds.
        /// </summary>
        public SessionOverviewModel(Model.Speaker item)
        {
            speaker = item;
			PullToRefresh = false;
            Task.Run(() => initAsync());
        }


		public async Task initAsync()
		{
			var persSvc = DependencyService.Get<IPersistenceService>();

			var storedSessions = persSvc.GetAllSessions();
			// An empty cache reports Error, so nothing is shown until the download finishes.
			if(storedSessions.Status != StatusCode.Error)
			{
				populateList(storedSessions.Sessions);
			}

			if (speaker == null)
				await downloadSessions();
		}

		async Task downloadSessions()
		{
		    IsBusy = true;
            var onlineSvc = DependencyService.Get<IOnlineService>();
            var sessions = await onlineSvc.GetAllSessions();

			// A failed download keeps the cached list on screen and only clears IsBusy.
			if (sessions.Status == StatusCode.Success)
			{
				populateList(sessions.Sessions);
				var persSvc = DependencyService.Get<IPersistenceService>();
				// The cache is overwritten only after a successful download, so a failure never
				// empties it.
				persSvc.UpdateAllSessions(sessions.Sessions);
                Device.BeginInvokeOnMainThread(() => { IsBusy = false; });
			}
			else
			{
                Device.BeginInvokeOnMainThread(() => { IsBusy = false; });
				Device.BeginInvokeOnMainThread(() => { 
					MessagingCenter.Send<SessionOverviewModel, string>(this, "Error", "An error occurred while downloading the session data."); 
				});
			}
		}

        private void populateList(IList<Model.Session> Items)
        {
			Device.BeginInvokeOnMainThread(() => {
				// Clearing is queued ahead of the Add calls posted below, so the old groups are
				// removed first.
				if (GroupedSessions.Count > 0)
					GroupedSessions.Clear();
			});

			var sessionsGroupedBy = Items.Where(arg =>
			{
				// Speakers are matched by name; in speaker mode, sessions without a speakers list
				// are dropped.
				return speaker == null ? true : arg.speakers?.Any(a => a.name == speaker.name) == true;
			}).ToList().OrderBy(arg => arg.start).GroupBy(arg => arg.start).ToList();
            foreach (var sessionGroup in sessionsGroupedBy)
            {
				// The group header is the time text from DateToolKit; ShortName is left empty.
				var time = DateToolKit.GetTimeString(sessionGroup.Key);	
				var group = new Group(time, "");
				foreach (var session in sessionGroup)
					group.Add(session); 
				Device.BeginInvokeOnMainThread(() => { 
					GroupedSessions.Add(group); 
				});
            }
        }

	}

	public class Group : ObservableCollection<Model.Session>
	{
		public string Name { get; private set; }
		public string ShortName { get; private set; }


		public Group(string Name, string ShortName)
		{
			this.Name = Name;
			this.ShortName = ShortName;
		}

        /// <summary>
        /// Adds items one at a time, so each raises its own CollectionChanged event.
        /// </summary>
        public void AddRange(IList<Model.Session> sessions)
        {
            foreach (var s in sessions)
                Add(s);
        }
	}
}
