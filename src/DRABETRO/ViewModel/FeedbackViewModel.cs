/*
 * Backs the feedback form: it collects catering and organisation scores and a comment, shows the
 * sessions already rated, and submits everything through IFeedbackService. Refresh loads the rated
 * sessions on a background task and then re-checks whether Submit may run; each field setter also
 * re-checks. On success the returned voucher is stored in settings and the optional AfterSubmit
 * command runs. On failure an "Error" message is sent through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DRABETRO.Model;
using DRABETRO.Services;
using DRABETRO.ViewModel;
using Xamarin.Forms;

namespace DRABETRO.ViewModel
{
    public class FeedbackViewModel : BaseViewModel
    {
        IList<Session> sessions { get; set; }
        public IList<Session> Sessions
        {
            get
            {
                return sessions;
            }
            set
            {
                sessions = value;
                OnPropertyChanged();
            }
        }
        private int _Catering;
        private int _Organisation;
        private string _Comment;
        public int Catering
        {
            get{
                return _Catering;
            }
            set{
                if (_Catering != value)
                {
                    _Catering = value;
                    // Each change to an input can switch the command's enabled state, so
                    // CanExecute is queried again.
                    Submit?.ChangeCanExecute();
                    OnPropertyChanged();
                }
            }
        }
        public int Organisation
        {
            get{
                return _Organisation;
            }
            set{
                if (_Organisation != value)
                {
                    _Organisation = value;
                    Submit?.ChangeCanExecute();
                    OnPropertyChanged();
                }
            }
        }
        public string Comment
        {
            get{
                return _Comment;
            }
            set{
                if (_Comment != value)
                {
                    _Comment = value;
                    Submit?.ChangeCanExecute();
                    OnPropertyChanged();
                }
            }
        }

        public Command Submit { get; set; }

        /// <summary>
        /// AfterSubmit, if given, is executed with this view model as its parameter after a
        /// successful submit.
        /// </summary>
        public FeedbackViewModel(Command AfterSubmit = null)
        {      
            Submit = new Command(async () => 
            {
                var result = await DependencyService.Get<IFeedbackService>().SubmitFeedback(Catering, Organisation, Comment);
                if (result.Status == StatusCode.Success)
                {
                    Helpers.Settings.Voucher_2017 = result.Voucher;
                    AfterSubmit?.Execute(this);
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => { 
                        MessagingCenter.Send<FeedbackViewModel, string>(this, "Error", "An error occurred while uploading the feedback data."); 
                    });
                }
            }, () => 
            {
                // Submit is enabled only from a fixed date onward, and only when there is
                // something to send. No rated sessions, Catering 0, Organisation 0 and a blank
                // comment keep it disabled, while Catering 3 alone enables it.
                var enabler = DateTime.ParseExact("11/24/2016", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                return DateTime.Today >= enabler && ( Sessions?.Count > 0 || Catering != 0 || Organisation != 0 || !string.IsNullOrWhiteSpace(Comment));
            });
        }

        public void Refresh()
        {
            Task.Run(() => { init(); });
        }

        void init()
        {
            var feedbackSvc = DependencyService.Get<IFeedbackService>();
            // Sessions is assigned on the background task; only the CanExecute refresh is posted
            // to the main thread.
            Sessions = feedbackSvc.GetSessionsWithFeedback();

            Device.BeginInvokeOnMainThread(() => {
                Submit?.ChangeCanExecute();
            });
        }

    }
}
