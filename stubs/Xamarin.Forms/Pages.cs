// Stand-in for Xamarin.Forms: pages, navigation, toolbar items and the application. Appearing and Disappearing are
// sent as a phone sends them: to the page that shows and to the page that goes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class MenuItem : Element
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(MenuItem), null,
            propertyChanged: (b, o, n) => CommandEnabling.Follow(b, (ICommand)o, (ICommand)n));
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(MenuItem), true);
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public object CommandParameter { get; set; }
        public string Text { get; set; }

        public void Activate()
        {
            if (!IsEnabled) return;
            Command?.Execute(CommandParameter);
        }
    }

    public class ToolbarItem : MenuItem { }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    public class Page : VisualElement
    {
        bool shown;

        public Page() { ToolbarItems = Children<ToolbarItem>(); }

        public string Title { get; set; }
        public FileImageSource Icon { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; }
        /// <summary>
        /// A page with no NavigationPage above it gets null here, whereas in Xamarin.Forms a page's
        /// Navigation is never null.
        /// </summary>
        public INavigation Navigation => this as NavigationPage ?? (Parent as Page)?.Navigation;
        internal override IEnumerable<Element> LogicalChildren => ToolbarItems;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        public virtual void SendAppearing()
        {
            if (shown) return;
            shown = true;
            OnAppearing();
        }

        public virtual void SendDisappearing()
        {
            if (!shown) return;
            shown = false;
            OnDisappearing();
        }

        // Swaps the page on screen inside a container that is itself shown.
        internal void Swap(Page gone, Page shows)
        {
            if (!shown) return;
            gone?.SendDisappearing();
            shows?.SendAppearing();
        }

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => Device.PlatformServices?.DisplayAlert(title, message, accept, cancel) ?? Task.FromResult(false);
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage), null, propertyChanged: Adopt);
        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(new Element[] { Content });
    }

    public class TabbedPage : Page
    {
        Page current;

        public TabbedPage()
        {
            var children = Children<Page>();
            children.CollectionChanged += (s, e) => { if (CurrentPage == null) CurrentPage = children.FirstOrDefault(); };
            Children = children;
        }

        public IList<Page> Children { get; }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children);

        public Page CurrentPage
        {
            get { return current; }
            set { var gone = current; current = value; if (gone != value) Swap(gone, value); }
        }

        public override void SendAppearing() { base.SendAppearing(); CurrentPage?.SendAppearing(); }
        public override void SendDisappearing() { CurrentPage?.SendDisappearing(); base.SendDisappearing(); }
    }

    public class NavigationPage : Page, INavigation
    {
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage));
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root) { PushAsync(root); }

        public Color BarTextColor { get; set; }
        public IReadOnlyList<Page> NavigationStack => stack.ToList();
        public Page CurrentPage => stack.LastOrDefault();
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(stack.ToList());

        public Task PushAsync(Page page)
        {
            var gone = CurrentPage;
            page.Parent = this;
            stack.Add(page);
            Swap(gone, page);
            return Task.FromResult(true);
        }

        public Task<Page> PopAsync()
        {
            var gone = CurrentPage;
            if (stack.Count < 2) return Task.FromResult<Page>(null);
            stack.Remove(gone);
            Swap(gone, CurrentPage);
            return Task.FromResult(gone);
        }

        public override void SendAppearing() { base.SendAppearing(); CurrentPage?.SendAppearing(); }
        public override void SendDisappearing() { CurrentPage?.SendDisappearing(); base.SendDisappearing(); }
    }

    public class Application : Element
    {
        Page mainPage;

        public Application() { Current = this; }

        public static Application Current { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public Page MainPage
        {
            get { return mainPage; }
            set { mainPage = value; if (value != null) value.Parent = this; }
        }
    }
}
