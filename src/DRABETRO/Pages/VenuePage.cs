/*
 * Builds the venue screen in code: a street map centred on a fixed position with one pin, address
 * labels under it, and a toolbar item that opens directions in the platform's maps app. The map
 * and the address block share one vertical stack with no spacing, and the map expands to fill the
 * height the labels leave.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DRABETRO
{
    public class VenuePage : ContentPage
    {
        public VenuePage()
        {
            Title = "Veranstaltungsort";

            // The same position centres the map and places the pin, so the two stay together.
            var venuePosition = new Position(49.185251, 9.172550);
            // The initial view spans a 2 km radius around the venue, and the user's own location
            // is not drawn.
            var map = new Map(MapSpan.FromCenterAndRadius(venuePosition, Distance.FromKilometers(2)))
            {
                IsShowingUser = false,
                MapType = MapType.Street,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var venuePin = new Pin
            {
                Type = PinType.Place,
                Position = venuePosition,
                Label = "musterhaus",
                Address = "Muster Handel eG"
            };

            map.Pins.Add(venuePin);

            var layout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };

            layout.Children.Add(map);

            var addressLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 10
            };
            addressLayout.Children.Add(new Label
            {
                Text = "Muster Handel eG\nmusterhaus",
                FontAttributes = FontAttributes.Bold
            });
            addressLayout.Children.Add(new Label
            {
                Text = "Musterweg 12\n12345 Musterstadt"
            });

            // The address labels follow the map in the same stack, padded by 10.
            layout.Children.Add(addressLayout);

            Content = layout;

            var mapsCommand = new Command(obj =>
                                          {
                                              // On iOS an Apple Maps directions URL is opened and
                                              // on Android a google.navigation URI starts
                                              // navigation; on any other platform a tap does
                                              // nothing.
                                              switch (Device.OS)
                                              {
                                                  case TargetPlatform.iOS:
                                                      Device.OpenUri(new Uri("http://maps.apple.com/?daddr=Musterweg+12+12345+Musterstadt&dirflg=d"));
                                                      break;
                                                  case TargetPlatform.Android:
                                                      Device.OpenUri(new Uri("google.navigation:q=Musterweg+12+12345+Musterstadt"));
                                                      break;
                                              }
                                          });
            var mapsButton = new ToolbarItem
            {
                Text = "Navigation",
                Command = mapsCommand
            };

            ToolbarItems.Add(mapsButton);
        }
    }
}
