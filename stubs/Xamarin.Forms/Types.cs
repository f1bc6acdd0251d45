// Stand-in for Xamarin.Forms: the value types, image sources and enums the app uses.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public enum StackOrientation { Vertical, Horizontal }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum TextAlignment { Start, Center, End }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum NamedSize { Default, Micro, Small, Medium, Large }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement }
    public enum TargetPlatform { Other, iOS, Android, WinPhone, Windows }
    public enum GridUnitType { Absolute, Star, Auto }

    public struct Color
    {
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; IsDefault = false; }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        bool IsDefault;

        /// <summary>
        /// Default has every component 0 here and is told apart only by IsDefault; in Xamarin.Forms
        /// each component of Color.Default is -1.
        /// </summary>
        public static readonly Color Default = new Color { IsDefault = true };
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0);

        /// <summary>
        /// Four digits are not expanded here: "#F00F" parses as 0xF00F, giving A 0, R 0, G 240/255
        /// and B 15/255, whereas Xamarin.Forms reads four digits as #ARGB.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3) hex = string.Concat(hex[0], hex[0], hex[1], hex[1], hex[2], hex[2]);
            if (hex.Length == 6) hex = "FF" + hex;
            var v = uint.Parse(hex, NumberStyles.HexNumber);
            return new Color((v >> 16 & 255) / 255.0, (v >> 8 & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }

        /// <summary>
        /// This gives hex text here, such as #FF8000, or #80FF8000 when A is 128/255; Xamarin.Forms
        /// gives a bracketed list of the A, R, G and B values and hue instead.
        /// </summary>
        public override string ToString()
        {
            if (IsDefault) return "Default";
            int c(double v) => (int)Math.Round(v * 255);
            return A >= 1 ? $"#{c(R):X2}{c(G):X2}{c(B):X2}" : $"#{c(A):X2}{c(R):X2}{c(G):X2}{c(B):X2}";
        }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
        public static implicit operator Thickness(double uniform) => new Thickness(uniform);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
    }

    public class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }
    public class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = t => Task.FromResult(stream()) };
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override string ToString() => Uri?.ToString();
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS { }
}
