/*
 * Wraps one session for its detail page and exposes its star rating. The rating is read from and
 * written to IFeedbackService on every access rather than cached.
 */
using DRABETRO.Model;

using DRABETRO.Services;
using Xamarin.Forms;

namespace DRABETRO.ViewModel
{
	public class SessionDetailViewModel : BaseViewModel
	{
	    Session _session { get; set; }
		public Session Session
		{
			get {
				return _session;
			}
			set {
				if(_session != value)
				{
					_session = value;
					OnPropertyChanged();
				}
			}
		}
		public int Feedback
		{
			get
			{
				// Session must be set; a session that was never rated reads 0.
				return DependencyService.Get<IFeedbackService>().GetFeedbackForSession(Session.id);
			}
			set
			{
				DependencyService.Get<IFeedbackService>().UpdateFeedbackForSessionId(Session.id, value);
				OnPropertyChanged();
			}
		}

		public SessionDetailViewModel(Session session)
		{
			Session = session;
		}

	}
}
