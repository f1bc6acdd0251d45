/*
 * Code-behind for a content view whose constructor loads its XAML-defined layout.
 */
using Xamarin.Forms;

namespace DRABETRO {
	public partial class SpeakerCellView : ContentView {

		public SpeakerCellView ()
		{
			InitializeComponent ();
		}
	}
}
