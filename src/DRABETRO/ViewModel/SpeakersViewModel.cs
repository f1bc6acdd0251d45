/*
 * Loads the deduplicated, name-sorted speaker list from the local session cache once, in the
 * constructor and on the calling thread. The list is empty until sessions have been stored.
 */
using DRABETRO.Services;
using Xamarin.Forms;
using DRABETRO.Model;
using System.Collections.Generic;

namespace DRABETRO.ViewModel
{
    public class SpeakersViewModel : BaseViewModel
    {
        IList<Speaker> _speakers;
        public IList<Speaker> Speakers
        {
            get {
                return _speakers;
            }
            set {
                if (_speakers != value)
                {
                    _speakers = value;
                    OnPropertyChanged();
                }
            }
        }

        public SpeakersViewModel()
        {
            Speakers = DependencyService.Get<IPersistenceService>().GetAllSpeakers();
        }
    }
}
