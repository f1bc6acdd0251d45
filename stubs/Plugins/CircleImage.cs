// Stand-in for Xam.Plugins.Forms.ImageCircle: an Image drawn as a circle, here an Image with a fill colour.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public static readonly BindableProperty FillColorProperty = BindableProperty.Create("FillColor", typeof(Color), typeof(CircleImage), Color.Transparent);
        public Color FillColor { get { return (Color)GetValue(FillColorProperty); } set { SetValue(FillColorProperty, value); } }
    }
}
