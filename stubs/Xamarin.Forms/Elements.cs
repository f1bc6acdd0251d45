// Stand-in for Xamarin.Forms: the element tree, layouts and views. Headless: nothing is measured or drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class ResourceDictionary : Dictionary<string, object> { }

    public class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e.NameScope != null)
                    return e.NameScope.TryGetValue(name, out var found) ? (T)found : default(T);
            return default(T);
        }
    }

    public class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public string StyleId { get; set; }

        public Element Parent
        {
            get { return parent; }
            set { parent = value; if (value != null) InheritBindingContext(value.BindingContext); }
        }

        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren.ToList()) child?.InheritBindingContext(BindingContext);
        }

        // keeps the parent of the elements in a collection
        internal ObservableCollection<T> Children<T>() where T : Element
        {
            var list = new ObservableCollection<T>();
            // Only added items get this element as parent; removed or cleared items keep it,
            // unlike Xamarin.Forms, where a child taken out of a layout loses its parent.
            list.CollectionChanged += (s, e) =>
            {
                foreach (T item in e.NewItems ?? new T[0]) item.Parent = this;
            };
            return list;
        }

        // sets the parent of a single child, for content properties
        internal static void Adopt(BindableObject owner, object oldValue, object newValue)
        {
            if (oldValue is Element o && o.Parent == owner) o.Parent = null;
            if (newValue is Element n) n.Parent = (Element)owner;
        }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1d);
        /// <summary>
        /// Width and Height stay 0 because nothing is laid out, whereas Xamarin.Forms reports -1
        /// for them until the first layout.
        /// </summary>
        public static readonly BindableProperty WidthProperty = BindableProperty.Create("Width", typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", typeof(double), typeof(VisualElement), 0d);
        Style style;

        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
        public double WidthRequest { get { return (double)GetValue(WidthRequestProperty); } set { SetValue(WidthRequestProperty, value); } }
        public double HeightRequest { get { return (double)GetValue(HeightRequestProperty); } set { SetValue(HeightRequestProperty, value); } }
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public double X { get; set; }
        public double Y { get; set; }
        public bool InputTransparent { get; set; }
        public ResourceDictionary Resources { get; set; }

        public Style Style
        {
            get { return style; }
            set
            {
                // Setters are copied once into properties that have no value yet, so a replaced
                // style's values stay and the new style cannot override them, unlike
                // Xamarin.Forms, which swaps one style's values for the other's.
                style = value;
                foreach (var setter in value?.Setters ?? new Setter[0])
                    if (!IsSet(setter.Property)) SetValue(setter.Property, setter.Value);
            }
        }
    }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = Children<T>(); }
        public IList<T> Children { get; }
        internal override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public double RowSpacing { get; set; } = 6;
        public double ColumnSpacing { get; set; } = 6;
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentView), null, propertyChanged: Adopt);
        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        internal override IEnumerable<Element> LogicalChildren => new Element[] { Content };
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ScrollView), null, propertyChanged: Adopt);
        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        internal override IEnumerable<Element> LogicalChildren => new Element[] { Content };
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
        public event EventHandler<ScrolledEventArgs> Scrolled;

        public Task ScrollToAsync(double x, double y, bool animated)
        {
            // The offset is taken as given and Scrolled fires before the task returns, with no
            // animation, where in Xamarin.Forms the platform does the scrolling and reports it.
            ScrollX = x; ScrollY = y;
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
            return Task.FromResult(true);
        }
    }

    public class Span
    {
        public string Text { get; set; }
        public Color ForegroundColor { get; set; } = Color.Default;
        public FontAttributes FontAttributes { get; set; }
        public double FontSize { get; set; }
    }

    [ContentProperty("Spans")]
    public class FormattedString
    {
        public IList<Span> Spans { get; } = new List<Span>();
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Label), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Label), 17d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Label));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public FormattedString FormattedText { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image));
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Aspect Aspect { get; set; }
    }

    public class BoxView : View { }

    public class Editor : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Editor), null, BindingMode.TwoWay);
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
    }

    public class Button : View
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button), null,
            propertyChanged: (b, o, n) => CommandEnabling.Follow((VisualElement)b, (ICommand)o, (ICommand)n));
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get; set; }
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public Color BorderColor { get; set; }
        public double FontSize { get; set; }
        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            Command?.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    // keeps IsEnabled of a button or menu item in step with its command's CanExecute
    static class CommandEnabling
    {
        public static void Follow(BindableObject element, ICommand oldCommand, ICommand newCommand)
        {
            var property = element is MenuItem ? MenuItem.IsEnabledProperty : VisualElement.IsEnabledProperty;
            // CanExecute is asked with null here, where Xamarin.Forms passes the button's
            // CommandParameter.
            EventHandler update = (s, e) => element.SetValue(property, newCommand.CanExecute(null));
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += update;
                update(null, null);
            }
            else element.SetValue(property, true);
        }
    }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            // Tapped gets plain EventArgs here, not the TappedEventArgs carrying CommandParameter
            // that Xamarin.Forms sends.
            if (Command?.CanExecute(CommandParameter) != false) Command?.Execute(CommandParameter);
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }
}
