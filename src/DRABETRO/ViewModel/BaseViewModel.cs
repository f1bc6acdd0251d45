/*
 * Base for the view models; raises PropertyChanged so bound Xamarin.Forms views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DRABETRO.ViewModel
{
	public class BaseViewModel : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged implementation
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

	    public BaseViewModel()
	    {
	    }

	    /// <summary>
	    /// CallerMemberName fills in the calling property's name, and copying the event to a local
	    /// means a handler removed after the null check is not invoked.
	    /// </summary>
	    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var changed = PropertyChanged;
			if (changed == null)
				return;
			
			changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
