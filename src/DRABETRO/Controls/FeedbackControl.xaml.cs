/*
 * Five-star rating control. Each star image gets a tap recognizer carrying its position, 1 to 5,
 * and the shared ImageTapped command writes that position into FeedbackCount when Touchable is
 * true. Any change to FeedbackCount or Touchable calls refresh, which fills the stars up to the
 * count and clears the rest. Size handlers on each image keep every star square when layout
 * shrinks it.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DRABETRO
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FeedbackControl : ContentView
	{
		public Command ImageTapped;
		private readonly ImageSource _star_filled = ImageSource.FromFile("star_fill.png");
		private readonly ImageSource _star_cleared = ImageSource.FromFile("star_clear.png");

		public bool Touchable
		{
			get { return (bool) GetValue(TouchableProperty); }
			set { SetValue(TouchableProperty, value); }
		}

		public int FeedbackCount
		{
			get { return (int) GetValue(FeedbackCountProperty); }
			set { SetValue(FeedbackCountProperty, value); }
		}

		public static readonly BindableProperty FeedbackCountProperty =
			BindableProperty.Create("FeedbackCount", typeof (int), typeof (FeedbackControl), 0, BindingMode.TwoWay, null,
				HandleControlPropertyChanged);

		public static readonly BindableProperty TouchableProperty =
			BindableProperty.Create("Touchable", typeof (bool), typeof (FeedbackControl), true, BindingMode.TwoWay, null,
				HandleControlPropertyChanged);

		private static void HandleControlPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((FeedbackControl) bindable).refresh();
		}

		public FeedbackControl ()
		{
			InitializeComponent();

			// Must be assigned before TapGestureFactory runs, because each recognizer stores the
			// command reference held at that moment.
			ImageTapped = new Command(obj =>
			{
				if (Touchable)
				{
					FeedbackCount = (int) obj;
				}
			});

			StarImage1.GestureRecognizers.Add(TapGestureFactory(1));
			StarImage2.GestureRecognizers.Add(TapGestureFactory(2));
			StarImage3.GestureRecognizers.Add(TapGestureFactory(3));
			StarImage4.GestureRecognizers.Add(TapGestureFactory(4));
			StarImage5.GestureRecognizers.Add(TapGestureFactory(5));

			refresh();
			StarImage1.PropertyChanged += FeedbackControl_PropertyChanged;
			StarImage2.PropertyChanged += FeedbackControl_PropertyChanged;
			StarImage3.PropertyChanged += FeedbackControl_PropertyChanged;
			StarImage4.PropertyChanged += FeedbackControl_PropertyChanged;
			StarImage5.PropertyChanged += FeedbackControl_PropertyChanged;
		}

		TapGestureRecognizer TapGestureFactory(int parameter)
		{
			return new TapGestureRecognizer ()
			{
				Command = ImageTapped,
				CommandParameter = parameter,
			};
		}

		public void refresh ()
		{
			StarImage1.Source = ImageSourceForCount(1);
			StarImage2.Source = ImageSourceForCount(2);
			StarImage3.Source = ImageSourceForCount(3);
			StarImage4.Source = ImageSourceForCount(4);
			StarImage5.Source = ImageSourceForCount(5);
		}

		private ImageSource ImageSourceForCount(int count)
		{
			// A star is filled once FeedbackCount reaches its position. With FeedbackCount 3,
			// stars 1 to 3 are filled and 4 and 5 are cleared. A count of 0 or less clears all
			// five, and 5 or more fills all five.
			if (FeedbackCount < count)
			{
				return _star_cleared;
			}
			return _star_filled;
		}

		private void FeedbackControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var image = sender as Image;
			// If the laid-out height is below the requested height while the width still matches
			// its request, the width request drops to the height. For example, a 40×40 request
			// laid out 30 tall gets a width request of 30. The Width branch below mirrors this.
			if (e.PropertyName == "Height" && image.Height < image.HeightRequest && Math.Abs(image.Width - image.WidthRequest) < 0.001)
			{
				image.WidthRequest = image.Height;
			}

			if (e.PropertyName == "Width" && image.Width < image.WidthRequest && Math.Abs(image.Height - image.HeightRequest) < 0.001)
			{
				image.HeightRequest = image.Width;
			}
		}
	}
}
