/*
 * A page that only sets its title and adds no content.
 */
using Xamarin.Forms;

namespace DRABETRO
{
    public class HeatmapPage : ContentPage
    {
        public HeatmapPage()
        {
            Title = "Heatmap";
        }
    }
}
