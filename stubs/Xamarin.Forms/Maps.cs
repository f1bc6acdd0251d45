// Stand-in for Xamarin.Forms.Maps: a map that holds its region and pins; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }
    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public struct Position
    {
        /// <summary>
        /// Stores both values as given, while the Xamarin.Forms.Maps Position clamps latitude to
        /// ±90 and longitude to ±180.
        /// </summary>
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        /// <summary>
        /// Private here, so FromKilometers is the only way in; in Xamarin.Forms.Maps this
        /// constructor is public, and FromMeters and FromMiles exist too.
        /// </summary>
        Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public double Kilometers => Meters / 1000;
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        const double KilometersPerDegree = 40075.017 / 360; // along the equator and any meridian

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center; LatitudeDegrees = latitudeDegrees; LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        // the span covers the radius on each side of the centre; a degree of longitude shrinks with the latitude
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitude = 2 * radius.Kilometers / KilometersPerDegree;
            var longitude = latitude / Math.Cos(center.Latitude * Math.PI / 180);
            return new MapSpan(center, latitude, longitude);
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public class Map : View
    {
        public Map(MapSpan region) { VisibleRegion = region; }
        public MapSpan VisibleRegion { get; private set; }
        public bool IsShowingUser { get; set; }
        public MapType MapType { get; set; }
        public IList<Pin> Pins { get; } = new List<Pin>();
    }
}
