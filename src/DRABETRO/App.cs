/*
 * Sets up the application: it fills the app-wide resources with colours, spacings and label
 * styles, registers four service types with the dependency service, and shows iOSRootViewPage as
 * the main page. HeaderDivider reads the ListSeparator key from these resources.
 */
using DRABETRO.Services;
using Xamarin.Forms;

namespace DRABETRO
{
	public class App : Application
	{
		public App()
		{
			var primary = Color.FromHex("e67e22");
			Resources = new ResourceDictionary
			{
				["Primary"] = primary,
				["ListSeparator"] = Color.FromHex("C8C7CC"),
				["WindowBackgroundTable"] = Color.FromHex("EFEFF4"),
				["StandardPadding"] = new Thickness(16, 8),
				["StandardSpacing"] = 8d,
				["SmallSpacing"] = 4d,
				["CardSpacing"] = 16d,
				["CardPadding"] = new Thickness(0, 16),
				["EvolveListItemTextStyle"] = LabelStyle(Color.FromHex("212121"), 17),
				["EvolveListItemDetailTextStyle"] = LabelStyle(Color.FromHex("757575"), 14),
				["EvolveDetailTextStyle"] = LabelStyle(Color.White, 14),
				["TitleStyle"] = LabelStyle(Color.White, 22)
			};

			DependencyService.Register<PersistenceService>();
			DependencyService.Register<OnlineService>();
			DependencyService.Register<FeedbackService>();
			DependencyService.Register<BarcodeGenerator>();

			MainPage = new iOSRootViewPage();
		}

		/// <summary>
		/// Builds a Label style with only text colour and font size; VisualElement.Style copies
		/// these only into properties the label has not set itself.
		/// </summary>
		static Style LabelStyle(Color textColor, double fontSize)
		{
			return new Style(typeof(Label))
			{
				Setters =
				{
					new Setter { Property = Label.TextColorProperty, Value = textColor },
					new Setter { Property = Label.FontSizeProperty, Value = fontSize }
				}
			};
		}
	}
}
