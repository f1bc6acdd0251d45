/*
 * A Xamarin.Forms content view whose layout and bindings come from its XAML, loaded by
 * InitializeComponent.
 */
using Xamarin.Forms;

namespace DRABETRO
{
    public partial class TwitterCell : ContentView
    {
        public TwitterCell()
        {
            InitializeComponent();
        }
    }
}
